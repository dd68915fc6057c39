/*
 * Builds and caches stencil-configured clones of materials so that masked 2D elements can nest up
 * to nestingLevels deep. GetMaterialVariant keeps a MaterialVariants for each material name, which
 * holds up to 256 MaterialCollections indexed by stencil id. Each collection lazily clones root,
 * child and simple variants, and each variant is a MaterialTX that clones again per texture name.
 * GetSprite3DMaterialVariant keeps a separate per-name list of texture clones. The static methods
 * work through the instance set in the constructor, and Reset discards both caches.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Gfx2DMaskManager : MonoBehaviour
{	public Material	defaultMaterial;
	public Material	defaultSprite3DMaterial;
	public Material	defaultTextMaterial;

	public Font defaultFont;

	public int			nestingLevels = 3;

	Dictionary<string,MaterialVariants> m_mtlDic = new Dictionary<string, MaterialVariants>();
	Dictionary<string,List<Material>> m_sprite3DMtlDic = new Dictionary<string, List<Material>>();

	static Gfx2DMaskManager ms_instance = null;

	/// <summary>
	/// Each construction overwrites the static instance, so the most recently constructed manager
	/// serves the static calls.
	/// </summary>
	public Gfx2DMaskManager()
	{
		ms_instance = this;
	}

	public static Gfx2DMaskManager Instance {
		get { return ms_instance; }
	}
	public class MaterialTX
	{
		public Material refMtl;
		public Dictionary<string, Material> mtlSet = new Dictionary<string, Material>();


		/// <summary>
		/// Registers the source material under its main texture's name, or under "(null)" when it
		/// has no texture or no _MainTex property.
		/// </summary>
		public MaterialTX(Material mtl)
		{
			refMtl = mtl;
			if (mtl.HasProperty("_MainTex")) {
				mtlSet.Add(mtl.mainTexture == null ? "(null)" : mtl.mainTexture.name, mtl);
			} else {
				mtlSet.Add("(null)", mtl);
			}
		}

		/// <summary>
		/// Matches textures by name only, so two textures that share a name get the same clone. A
		/// null texture returns the source material, unless that material already holds a texture,
		/// in which case the result is null.
		/// </summary>
		public Material GetMaterial(Texture tex)
		{
			if (tex == null) {
				if (refMtl.HasProperty("_MainTex")) {
					if (refMtl.mainTexture == null) {
						return refMtl;
					}
					return null;
				}
				return refMtl;
			}
			if (mtlSet.ContainsKey(tex.name))
				return mtlSet[tex.name];

			Material newMtl = new Material(refMtl);
			if (newMtl.HasProperty("_MainTex")) {
				newMtl.mainTexture = tex;
			}

			mtlSet.Add(tex.name, newMtl);
			return newMtl;
		}
	};
	public class MaterialCollection
	{
		public MaterialTX	rootActive, rootPassive;
		public MaterialTX	childActive, childPassive;
		public MaterialTX 	simple;

		public MaterialCollection() {
		}

		/// <summary>
		/// Sets only the properties the shader declares. In Unity's CompareFunction numbering, 8 is
		/// Always and 3 is Equal; in StencilOp numbering, 2 is Replace and 0 is Keep. A color mask
		/// of 15 writes all channels and 0 writes none.
		/// </summary>
		static Material CreateMaterialClone(Material refMtl, float stencilComp, float stencilOp, float stencilId, float readMask, float colorMask)
		{
			Material newMtl = new Material(refMtl);
			if (newMtl.HasProperty("_StencilComp")) {
				newMtl.SetFloat("_StencilComp", stencilComp);
			}
			if (newMtl.HasProperty("_StencilOp")) {
				newMtl.SetFloat("_StencilOp", stencilOp);
			}
			if (newMtl.HasProperty("_Stencil")) {
				newMtl.SetFloat("_Stencil", stencilId);
			}
			if (newMtl.HasProperty("_StencilReadMask")) {
				newMtl.SetFloat("_StencilReadMask", readMask);
			}
			if (newMtl.HasProperty("_ColorMask")) {
				newMtl.SetFloat("_ColorMask", colorMask);
			}

			return newMtl;
		}

		public MaterialTX GetRoot(Material refMtl, int id, bool bRenderMask)
		{
			// Roots always pass the stencil test and replace the buffer value with id. The active
			// variant also draws color, while the passive one writes only stencil.
			if (bRenderMask) {
				if (rootActive == null) {
					Material newMtl = CreateMaterialClone(refMtl, 8.0f, 2.0f, id, 0xff, 15.0f);
					newMtl.name = "CL_" + refMtl.name + "_root_" + id + "_A";
					rootActive = new MaterialTX(newMtl);
				}
				return rootActive;
			} else {
				if (rootPassive == null) {
					Material newMtl = CreateMaterialClone(refMtl, 8.0f, 2.0f, id, 0xff, 0);
					newMtl.name = "CL_" + refMtl.name + "_root_" + id + "_P";
					rootPassive = new MaterialTX(newMtl);
				}
				return rootPassive;
			}
		}
		public MaterialTX GetChild(Material refMtl, int id, bool bRenderMask, int maskLevel)
		{
			// The read mask keeps the low bits for this level: with nestingLevels 3 and maskLevel
			// 1, 0xff >> 2 is 63. Each variant is created on its first call only, so later calls
			// with a different maskLevel get the cached read mask.
			if (bRenderMask) {
				if (childActive == null) {
					Material newMtl = CreateMaterialClone(refMtl, 3.0f, 2.0f, id, 0xff >> (Gfx2DMaskManager.ms_instance.nestingLevels - maskLevel), 15.0f);
					newMtl.name = "CL_" + refMtl.name + "_mask_" + id + "_A";
					childActive = new MaterialTX(newMtl);
				}
				return childActive;
			} else {
				if (childPassive == null) {
					Material newMtl = CreateMaterialClone(refMtl, 3.0f, 2.0f, id, 0xff >> (Gfx2DMaskManager.ms_instance.nestingLevels - maskLevel), 0);
					newMtl.name = "CL_" + refMtl.name + "_mask_" + id + "_P";
					childPassive = new MaterialTX(newMtl);
				}
				return childPassive;
			}
		}
		/// <summary>
		/// Simple variants test for equality with id but keep the stencil buffer unchanged and
		/// always draw color.
		/// </summary>
		public MaterialTX GetSimple(Material refMtl, int id, int maskLevel)
		{
			if (simple == null) {
				Material newMtl = CreateMaterialClone(refMtl, 3.0f, 0.0f, id, 0xff >> (Gfx2DMaskManager.ms_instance.nestingLevels - maskLevel), 15.0f);
				newMtl.name = "CL_" + refMtl.name + "_simple_" + id;
				simple = new MaterialTX(newMtl);
			}

			return simple;
		}
	};
	public class MaterialVariants
	{
		public MaterialTX refMtl;
		public MaterialCollection[] mtlCollection	= new MaterialCollection[256];

		public MaterialVariants(Material mtl)
		{
			if (mtl == null) return;

			refMtl = new MaterialTX(mtl);

			// Zeroes the stencil properties of the source material itself and gives it full color
			// output, so the shared base draws unmasked while the clones carry the stencil
			// settings.
			if (mtl.HasProperty("_StencilComp")) {
				mtl.SetFloat("_StencilComp", 0);
			}
			if (mtl.HasProperty("_StencilOp")) {
				mtl.SetFloat("_StencilOp", 0);
			}
			if (mtl.HasProperty("_Stencil")) {
				mtl.SetFloat("_Stencil", 0);
			}
			if (mtl.HasProperty("_ColorMask")) {
				mtl.SetFloat("_ColorMask", 15.0f);
			}
		}

		public MaterialTX GetVariant(int id, bool bMask, bool bRoot, int maskLevel, bool bRenderMask)
		{
			// Ids outside the 0..255 range of the stencil buffer fall back to the unmasked
			// wrapper. bRoot is checked before bMask, so a root request ignores bMask.
			if (id < 0 || id > 255) {
				return refMtl;
			}

			if (mtlCollection[id] == null) {
				mtlCollection[id] = new MaterialCollection();
			}
			if (bRoot) {
				return mtlCollection[id].GetRoot(refMtl.refMtl, id, bRenderMask);
			} else if (bMask) {
				return mtlCollection[id].GetChild(refMtl.refMtl, id, bRenderMask, maskLevel);
			} else {
				return mtlCollection[id].GetSimple(refMtl.refMtl, id, maskLevel);
			}
		}
	};

	public static MaterialTX GetMaterialVariant(Material mtl, int id, bool bRoot, bool bMask, int maskLevel, bool bRenderMask)
	{
		// Without a manager, the material is wrapped afresh on every call, with no caching and no
		// stencil setup.
		if (ms_instance == null || mtl == null) {
			return new MaterialTX(mtl);
		}

		// Keys variants by material name, so distinct materials with the same name share one set
		// of clones.
		if (!ms_instance.m_mtlDic.ContainsKey(mtl.name))
		{
			ms_instance.m_mtlDic.Add(mtl.name, new MaterialVariants(mtl));
		}
		return ms_instance.m_mtlDic[mtl.name].GetVariant(id, bMask, bRoot, maskLevel, bRenderMask);
	}

	public static int GetNestingLevel()
	{
		return ms_instance != null ? ms_instance.nestingLevels : 0;
	}

	/// <summary>
	/// Replacing the dictionaries drops all cached variants; Unity also calls Reset when the
	/// component is reset in the editor.
	/// </summary>
	public void Reset()
	{
		m_mtlDic = new Dictionary<string, MaterialVariants>();
		m_sprite3DMtlDic = new Dictionary<string, List<Material>>();
	}


	public static Material GetSprite3DMaterialVariant(Material mtl, Texture tex)
	{
		if (ms_instance == null)
			return null;

		if (tex == null)
			return null;


		if (mtl == null) {
			mtl = ms_instance.defaultSprite3DMaterial;
		}


		// Searches the existing list for a clone that already holds a texture of the same name; if
		// none is found, a new one is cloned from the list's first entry.
		if (ms_instance.m_sprite3DMtlDic.ContainsKey(mtl.name))
		{
			List<Material> lst = ms_instance.m_sprite3DMtlDic[mtl.name];
			if (lst.Count <= 0)
				return null;

			Material foundMtl = lst.Find(x => x.HasProperty("_MainTex") && x.mainTexture != null && x.mainTexture.name == tex.name);
			if (foundMtl == null)
			{
				foundMtl = new Material(lst[0]);
				foundMtl.mainTexture = tex;

				lst.Add(foundMtl);
			}
			return foundMtl;
		}

		List<Material> newMtlLst = new List<Material>();

		Material newMtl;
		// On first use, the given material is reused as it is when it already carries the texture;
		// otherwise a clone receives the texture.
		if (mtl.HasProperty("_MainTex") && mtl.mainTexture != null && mtl.mainTexture.name == tex.name) {
			newMtl = mtl;
		} else {
			newMtl = new Material(mtl);
			if (newMtl.HasProperty("_MainTex")) {
				newMtl.mainTexture = tex;
			}
		}

		newMtlLst.Add(newMtl);
		ms_instance.m_sprite3DMtlDic.Add(mtl.name, newMtlLst);

		return newMtl;
	}
}

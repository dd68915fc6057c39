/*
 * Manages a fixed three-slot team display. Awake gathers the per-slot holder, icon, ability icon
 * and level fields into arrays indexed 0 to 2, then shows all slots. SetSize shows only the first
 * slots up to a clamped count. SetCharacter fills a slot from a hero or clears it, and ignores
 * indices out of range. The arrays are built in Awake, so both setters need Awake to have run.
 */
using UnityEngine;

public class TeamEditPanel : MonoBehaviour {
    public Gfx2DRect chr1Holder;
    public Gfx2DMesh_Sprite chr1Icon;
    public Gfx2DMesh_Sprite chr1AbiIcon;
    public Gfx2DMesh_Text chr1Level;

    public Gfx2DRect chr2Holder;
    public Gfx2DMesh_Sprite chr2Icon;
    public Gfx2DMesh_Sprite chr2AbiIcon;
    public Gfx2DMesh_Text chr2Level;

    public Gfx2DRect chr3Holder;
    public Gfx2DMesh_Sprite chr3Icon;
    public Gfx2DMesh_Sprite chr3AbiIcon;
    public Gfx2DMesh_Text chr3Level;

    private Gfx2DRect[] m_holderArr;

    private Gfx2DMesh_Sprite[] m_iconArr;
    private Gfx2DMesh_Sprite[] m_abiArr;
    private Gfx2DMesh_Text[] m_levelArr;
    private HeroActor[] m_chrArr;

    public bool horizontalLevel;

    /// <summary>
    /// The slot count is fixed at 3 to match the three sets of serialized fields and the hard-coded
    /// assignments in Awake.
    /// </summary>
    public int nChr {
        get { return 3; }
    }

    private int m_size;

    private void Awake() {
        m_iconArr = new Gfx2DMesh_Sprite[nChr];
        m_abiArr = new Gfx2DMesh_Sprite[nChr];
        m_levelArr = new Gfx2DMesh_Text[nChr];
        m_chrArr = new HeroActor[nChr];

        m_holderArr = new Gfx2DRect[nChr];

        m_iconArr[0] = chr1Icon;
        m_iconArr[1] = chr2Icon;
        m_iconArr[2] = chr3Icon;

        m_abiArr[0] = chr1AbiIcon;
        m_abiArr[1] = chr2AbiIcon;
        m_abiArr[2] = chr3AbiIcon;

        m_levelArr[0] = chr1Level;
        m_levelArr[1] = chr2Level;
        m_levelArr[2] = chr3Level;

        m_holderArr[0] = chr1Holder;
        m_holderArr[1] = chr2Holder;
        m_holderArr[2] = chr3Holder;

        SetSize(nChr);
    }

    public void SetSize(int size) {
        // The count is clamped to 1..3, so SetSize(0) shows one slot and SetSize(5) shows three,
        // while SetSize(2) hides the third holder.
        m_size = Mathf.Clamp(size, 1, nChr);

        for(int i=0; i<nChr; ++i) {
            if(m_holderArr[i] != null) {
                m_holderArr[i].gameObject.SetActive(i < m_size);
            }
        }
    }

    public void SetCharacter(int idx, HeroActor hero) {
        if(idx < 0 || idx >= nChr) {
            return;
        }

        m_chrArr[idx] = hero;

        if(hero == null) {
            // The icon and level are required, while the ability icon is optional and checked for
            // null.
            m_iconArr[idx].gameObject.SetActive(false);

            if(m_abiArr[idx] != null) {
                m_abiArr[idx].gameObject.SetActive(false);
            }

            m_levelArr[idx].gameObject.SetActive(false);
        }
        else {
            m_iconArr[idx].gameObject.SetActive(true);
            m_iconArr[idx].SetSprite(hero.icon);

            if(m_abiArr[idx] != null) {
                m_abiArr[idx].gameObject.SetActive(true);
                // The ability icon shows the hero's universe sprite.
                m_abiArr[idx].SetSprite(hero.heroUniverse.sprite);
            }

            m_levelArr[idx].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the slot, with the same effect as passing a null hero.
    /// </summary>
    public void SetCharacter(int idx) {
        if(idx < 0 || idx >= nChr) {
            return;
        }

        m_chrArr[idx] = null;
        m_iconArr[idx].gameObject.SetActive(false);

        if(m_abiArr[idx] != null) {
            m_abiArr[idx].gameObject.SetActive(false);
        }

        m_levelArr[idx].gameObject.SetActive(false);
    }
}

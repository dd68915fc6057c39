/*
 * Supplies a building's sound ids: a random one from the sfx asset, or on selection the asset's
 * select event, falling back to the global default.
 */
using System;

using UnityEngine;

public class BuildingComponent_Sfx : BuildingComponent {
	public BuildingComponentAsset_Sfx sfxAsset {
		get { return asset as BuildingComponentAsset_Sfx; }
	}

	public String GetRandomSfxId() {
		if (sfxAsset != null && sfxAsset.sfxIdList.Count > 0) {
			// Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
			// picked.
			return sfxAsset.sfxIdList[UnityEngine.Random.Range(0, sfxAsset.sfxIdList.Count)].Value;
		}
		return String.Empty;
	}

	public override void OnSelected(bool bSelected) {
		if (bSelected && AudioManager.Instance != null) {
			if (sfxAsset.selectSfxId.Value == DynamicEnum<TEnumTypeAudioEventId>.DefaultValue) {
				AudioManager.Instance.OnEvent(AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.selectBuildingId.Value);	
			} else {
				AudioManager.Instance.OnEvent(sfxAsset.selectSfxId.Value);
			}
		}		
	}
}

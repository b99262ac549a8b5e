/*
 * Drives the shop's equipment panels for the selected character. One is a detail panel showing the
 * icon, name, stars, level, base, special and extra attributes, and upgrade resources. The other
 * is a replace panel with a horizontal row of candidate icons that scrolls one slot per click.
 * InitEquipmentReplaceIcons builds the row once and fills it from the middle slot rightward, and
 * RefreshEquipmentReplaceInfo then shows the middle candidate's details. A click on a side icon
 * calls SelectEquipmentReplaceInfoIcon, which records start and end transforms and starts a timer;
 * UpdateEquipmentReplaceInfoIcon consumes that timer, tweens the icons and then rotates the
 * parallel icon and name lists so list order matches screen order again. Extra-attribute rerolls
 * go through a confirm dialog, a network request and a JSON response that refreshes the detail
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public partial class UIShop : MonoBehaviour {

	/// <summary>
	/// Builds the icon row on first use only, one instance per placeholder in
	/// m_equipmentReplaceInfoIconPos. It keeps m_equipmentReplaceInfoIcons and
	/// m_equipmentReplaceInfoIconName as parallel lists of the same length, and every later method
	/// indexes them together.
	/// </summary>
	private void InitEquipmentReplaceIcons(string EquipmentName) {
		if(m_equipmentReplaceInfoIcons.Count == 0) {
			for(int i = 0; i < m_equipmentReplaceInfoIconPos.Count; ++ i) {
				GameObject go = (GameObject) Instantiate(Resources.Load("UI/SHOP/Item_Replace"));
				// The middle slot's icon is enlarged to 1.2 times the prefab scale and the side
				// icons are shrunk to 0.8, before the fit-to-screen factors are multiplied in.
				if(i == m_equipmentReplaceInfoIconPos.Count/2) {
					go.transform.localScale = new Vector3(go.transform.localScale.x*1.2f, go.transform.localScale.y*1.2f, go.transform.localScale.z);
				} else {
					go.transform.localScale = new Vector3(go.transform.localScale.x*0.8f, go.transform.localScale.y*0.8f, go.transform.localScale.z);
				}
				go.transform.localScale = new Vector3(go.transform.localScale.x * Global.GetScaleXForFitScreen(m_connectingTime), go.transform.localScale.y * Global.GetScaleYForFitScreen(m_connectingTime), go.transform.localScale.z);
				// Each icon is parented beside its placeholder and placed relative to that same
				// parent at the placeholder's screen position, so the placeholders only supply
				// layout.
				go.transform.parent = m_equipmentReplaceInfoIconPos[i].transform.parent;
				EZScreenPlacement ezScreenPlacement = go.GetComponent<EZScreenPlacement>();
				ezScreenPlacement.relativeObject = m_equipmentReplaceInfoIconPos[i].transform.parent;
				ezScreenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
				ezScreenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
				ezScreenPlacement.scaleX = true;
				ezScreenPlacement.scaleY = true;
				ezScreenPlacement.PositionOnScreen(m_equipmentReplaceInfoIconPos[i].GetComponent<EZScreenPlacement>().screenPos);
				m_equipmentReplaceInfoIcons.Add(go);
				// Names start empty; an empty name marks a hidden slot throughout this file.
				m_equipmentReplaceInfoIconName.Add(string.Empty);
			}
		}
		m_currentReplaceEquipments = Global.GetReplaceEquipment(SelectCharacterType, EquipmentName);
		int j = 0;
		int currentEquipIndex = 0;
		// Slots left of the middle are hidden, and candidates fill the middle slot and those to
		// its right in list order. With five slots and three candidates, slots 0 and 1 are hidden
		// and slots 2, 3 and 4 show candidates 0, 1 and 2; a fourth candidate waits until the row
		// scrolls.
		for(; j < m_equipmentReplaceInfoIconPos.Count; ++ j) {
			if(j < m_equipmentReplaceInfoIconPos.Count/2) {
				m_equipmentReplaceInfoIcons[j].SetActive(false);
				m_equipmentReplaceInfoIconName[j] = string.Empty;
			} else if(currentEquipIndex < m_currentReplaceEquipments.Count) {
				m_equipmentReplaceInfoIcons[j].SetActive(true);
				// The slot index is stored on the icon's button so a click reports which slot was
				// pressed.
				RefershEquipmentReplaceInfoIcon(m_equipmentReplaceInfoIcons[j], m_currentReplaceEquipments[currentEquipIndex], j);
				m_equipmentReplaceInfoIconName[j] = m_currentReplaceEquipments[currentEquipIndex];
				currentEquipIndex ++;
			} else {
				m_equipmentReplaceInfoIcons[j].SetActive(false);
				m_equipmentReplaceInfoIconName[j] = string.Empty;
			}
		}
		RefreshEquipmentReplaceInfoIconArrows();
	}
	
	/// <summary>
	/// Fills the replace panel for the equipment being replaced. It reads
	/// m_currentReplaceEquipments and the name list, so InitEquipmentReplaceIcons must have run
	/// first for the same equipment. Nothing changes when the character has no current data for
	/// EquipmentName.
	/// </summary>
	private void RefreshEquipmentReplaceInfo(string EquipmentName) {
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
		bool isWeapon = equipType == Actor.EquipEnum.Weapon;
		UpgradableEquipmentData equipmentData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
		
		if(equipmentData != null) {
			// info
			GameObject upgradeGO = m_equipmentNewInfo.transform.FindChild("Upgrade").gameObject;
			GameObject replaceGO = m_equipmentNewInfo.transform.FindChild("Replace").gameObject;
			GameObject replaceNoneGO = m_equipmentNewInfo.transform.FindChild("ReplaceNone").gameObject;
			
			upgradeGO.SetActive(false);
			
			// With no candidates, the panel shows only a text line instead of the Replace section.
			if(m_currentReplaceEquipments.Count <= 0) {
				replaceGO.SetActive(false);
				replaceNoneGO.SetActive(true);
				replaceNoneGO.transform.FindChild("Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1004);
			} else {
				replaceGO.SetActive(true);
				replaceNoneGO.SetActive(false);
				
				// The middle slot always holds the candidate on display, so its name drives both
				// the detail section and the equip button parameter.
				RefreshEquipmentInfoSub(m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIcons.Count/2], m_equipmentNewInfo.transform.FindChild("Replace").gameObject);
				RefreshEquipmentReplaceInfoEquipButton(m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIconName.Count/2]);
				replaceGO.transform.FindChild("Button/Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(13);
				
				
				UIButton button = replaceGO.transform.FindChild("Button/Button").GetComponent<UIButton>();
				// The invoked method follows the type of the equipment being replaced, not the
				// type of the candidate.
				if(isWeapon) {
					button.methodToInvoke = "EquipWeapon";
				} else {
					button.methodToInvoke = "EquipOutfit";
				}
			}
		}
	}
	
	/// <summary>
	/// Wires one row icon. Its button calls SelectEquipmentReplaceInfoIcon with the slot index as a
	/// string, and its sprite copies material and UVs from the child named by m_icon in the weapon
	/// or outfit collection.
	/// </summary>
	private void RefershEquipmentReplaceInfoIcon(GameObject go, string EquipmentName, int index) {
		UIButton button = go.transform.FindChild("EquippedBG").GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "SelectEquipmentReplaceInfoIcon";
		button.strParam = index.ToString();
		
		UpgradableEquipmentData equipmentData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
		bool isWeapon = equipType == Actor.EquipEnum.Weapon;
		Transform equipIcon;
		if(isWeapon) {
			equipIcon = m_weaponCollect.transform.FindChild(equipmentData.m_icon);
		} else {
			equipIcon = m_outfitsCollect.transform.FindChild(equipmentData.m_icon);
		}
		
		Transform icon = go.transform.FindChild("Icon");
		icon.GetComponent<MeshRenderer>().material = equipIcon.GetComponent<MeshRenderer>().material;
		icon.GetComponent<PackedSprite>().SetUVs(equipIcon.GetComponent<PackedSprite>().GetUVs());
	}
	
	/// <summary>
	/// Starts a one-slot scroll of the row, and ignores clicks while a scroll is still animating.
	/// Whichever side icon is clicked, the row moves exactly one slot: a click left of the middle
	/// shifts every icon one slot right, and a click right of it shifts every icon one slot left.
	/// </summary>
	private void SelectEquipmentReplaceInfoIcon(string param) {
		int index = int.Parse(param);
		
		if(m_equipmentReplaceInfoIconTimer <= 0) {	
			
			// The four target lists are rebuilt in icon order, so index i in each list refers to
			// icon i.
			m_equipmentReplaceInfoIconTargetStartSize.Clear();
			m_equipmentReplaceInfoIconTargetStartPosition.Clear();
			m_equipmentReplaceInfoIconTargetEndSize.Clear();
			m_equipmentReplaceInfoIconTargetEndPosition.Clear();
			
			// return if choose the first, the current or the last one
			if(index == 0 || index == m_equipmentReplaceInfoIconPos.Count/2 || index == m_equipmentReplaceInfoIconPos.Count-1)
				return;
			
			// The first, middle and last slots have already returned above, leaving the timer at
			// zero. Setting the timer to the full interval is what lets
			// UpdateEquipmentReplaceInfoIcon begin the tween.
			m_equipmentReplaceInfoIconTimer = m_equipmentReplaceInfoIconInteval;
			
			// Each icon takes over the current scale and screen position of its right-hand
			// neighbour, and the rightmost icon wraps to slot 0. Button parameters are rewritten
			// to the new slot indices so later clicks report the right slot.
			if(index < m_equipmentReplaceInfoIconPos.Count/2) {
				for(int i = 0; i < m_equipmentReplaceInfoIcons.Count; ++ i) {
					int nextIndex = -1;
					if(i < m_equipmentReplaceInfoIcons.Count-1) {
						nextIndex = i+1;
					} else {
						nextIndex = 0;
					}
					GameObject nextGo = m_equipmentReplaceInfoIcons[nextIndex];
					m_equipmentReplaceInfoIconTargetStartSize.Add(m_equipmentReplaceInfoIcons[i].transform.localScale);
					m_equipmentReplaceInfoIconTargetStartPosition.Add(m_equipmentReplaceInfoIcons[i].GetComponent<EZScreenPlacement>().screenPos);
					m_equipmentReplaceInfoIconTargetEndSize.Add(nextGo.transform.localScale);
					m_equipmentReplaceInfoIconTargetEndPosition.Add(nextGo.GetComponent<EZScreenPlacement>().screenPos);
					
					UIButton button = m_equipmentReplaceInfoIcons[i].transform.FindChild("EquippedBG").GetComponent<UIButton>();
					button.strParam = nextIndex.ToString();
				}
				// The wrapping icon is recorded so the tween can skip it instead of sliding it
				// across the whole row.
				m_equipmentReplaceInfoIconLastIndex = m_equipmentReplaceInfoIcons.Count-1;
			} else {
				// Mirror case: each icon moves one slot left, and slot 0 wraps to the last slot.
				for(int i = 0; i < m_equipmentReplaceInfoIcons.Count; ++ i) {
					int nextIndex = -1;
					if(i > 0) {
						nextIndex = i-1;
					} else {
						nextIndex = m_equipmentReplaceInfoIcons.Count -1;
					}
					GameObject nextGo = m_equipmentReplaceInfoIcons[nextIndex];
					m_equipmentReplaceInfoIconTargetStartSize.Add(m_equipmentReplaceInfoIcons[i].transform.localScale);
					m_equipmentReplaceInfoIconTargetStartPosition.Add(m_equipmentReplaceInfoIcons[i].GetComponent<EZScreenPlacement>().screenPos);
					m_equipmentReplaceInfoIconTargetEndSize.Add(nextGo.transform.localScale);
					m_equipmentReplaceInfoIconTargetEndPosition.Add(nextGo.GetComponent<EZScreenPlacement>().screenPos);
					
					UIButton button = m_equipmentReplaceInfoIcons[i].transform.FindChild("EquippedBG").GetComponent<UIButton>();
					button.strParam = nextIndex.ToString();
				}
				m_equipmentReplaceInfoIconLastIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Advances the scroll started by SelectEquipmentReplaceInfoIcon by Time.deltaTime on each
	/// call, and does nothing while the timer is zero.
	/// </summary>
	private void UpdateEquipmentReplaceInfoIcon() {
		if(m_equipmentReplaceInfoIconTimer > 0) {
			m_equipmentReplaceInfoIconTimer -= Time.deltaTime;
			for(int i = 0; i < m_equipmentReplaceInfoIcons.Count; ++ i) {
				if(i != m_equipmentReplaceInfoIconLastIndex) {
					// The blend factor is the elapsed fraction, 1 - timer / interval. With an
					// interval of 0.5 and 0.2 left, the icons sit 60% of the way to their targets.
					// The wrapping icon is not moved during the tween.
					m_equipmentReplaceInfoIcons[i].transform.localScale = Vector3.Lerp(m_equipmentReplaceInfoIconTargetStartSize[i], m_equipmentReplaceInfoIconTargetEndSize[i], 1 - m_equipmentReplaceInfoIconTimer/m_equipmentReplaceInfoIconInteval);
					m_equipmentReplaceInfoIcons[i].GetComponent<EZScreenPlacement>().PositionOnScreen(Vector3.Lerp(m_equipmentReplaceInfoIconTargetStartPosition[i], m_equipmentReplaceInfoIconTargetEndPosition[i], 1 - m_equipmentReplaceInfoIconTimer/m_equipmentReplaceInfoIconInteval));
				}
			}
			
			// On completion, every icon snaps to its exact end transform. This is the only place
			// the wrapping icon moves, straight to the opposite end.
			if(m_equipmentReplaceInfoIconTimer <= 0) {
				m_equipmentReplaceInfoIconTimer = 0;
				for(int i = 0; i < m_equipmentReplaceInfoIcons.Count; ++ i) {
					m_equipmentReplaceInfoIcons[i].transform.localScale = m_equipmentReplaceInfoIconTargetEndSize[i];
					m_equipmentReplaceInfoIcons[i].GetComponent<EZScreenPlacement>().PositionOnScreen(m_equipmentReplaceInfoIconTargetEndPosition[i]);
				}
				
				// The lists are then rotated to match the new screen order, and the wrapped icon
				// is either refilled from the candidate list or hidden.
				GameObject lastGO = m_equipmentReplaceInfoIcons[m_equipmentReplaceInfoIconLastIndex];
				if(m_equipmentReplaceInfoIconLastIndex == m_equipmentReplaceInfoIcons.Count-1) {
					// The candidate index of the old leftmost name is taken before rotating;
					// IndexOf gives -1 for a name not in the list, such as an empty slot.
					int rightIndex = m_currentReplaceEquipments.IndexOf(m_equipmentReplaceInfoIconName[0]);
					
					for(int i = m_equipmentReplaceInfoIcons.Count-1; i > 0; -- i) {
						m_equipmentReplaceInfoIcons[i] = m_equipmentReplaceInfoIcons[i-1];
					}
					m_equipmentReplaceInfoIcons[0] = lastGO;

					for(int i = m_equipmentReplaceInfoIconName.Count-1; i > 0; -- i) {
						m_equipmentReplaceInfoIconName[i] = m_equipmentReplaceInfoIconName[i-1];
					}
					m_equipmentReplaceInfoIconName[0] = string.Empty;
					
					m_equipmentReplaceInfoIcons[0].SetActive(false);
					
					// Only a candidate listed before the old leftmost one can fill slot 0; at
					// index 0 or -1 there is none, so the slot stays hidden. If slot 0 held
					// candidate 3, it now shows candidate 2, and its button is rewired to index 0.
					if(rightIndex > 0) {
						m_equipmentReplaceInfoIconName[0] = m_currentReplaceEquipments[rightIndex-1];
						m_equipmentReplaceInfoIcons[0].SetActive(true);
						RefershEquipmentReplaceInfoIcon(m_equipmentReplaceInfoIcons[0], m_currentReplaceEquipments[rightIndex-1], 0);
					}
				} else if(m_equipmentReplaceInfoIconLastIndex == 0) {
					// Mirror case: the old rightmost name is located before the shift.
					int leftIndex = m_currentReplaceEquipments.IndexOf(m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIcons.Count-1]);
					
					for(int i = 0; i < m_equipmentReplaceInfoIcons.Count-1; ++ i) {
						m_equipmentReplaceInfoIcons[i] = m_equipmentReplaceInfoIcons[i+1];
					}
					m_equipmentReplaceInfoIcons[m_equipmentReplaceInfoIcons.Count-1] = lastGO;
					
					for(int i = 0; i < m_equipmentReplaceInfoIconName.Count-1; ++ i) {
						m_equipmentReplaceInfoIconName[i] = m_equipmentReplaceInfoIconName[i+1];
					}
					m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIconName.Count-1] = string.Empty;
					
					m_equipmentReplaceInfoIcons[m_equipmentReplaceInfoIconName.Count-1].SetActive(false);
					
					// The new rightmost slot shows the candidate after the old rightmost one, if
					// the list has one. If the old name was candidate 4 of six, the last slot now
					// shows candidate 5.
					if(leftIndex >= 0 && leftIndex < m_currentReplaceEquipments.Count-1) {
						m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIcons.Count-1] = m_currentReplaceEquipments[leftIndex+1];
						m_equipmentReplaceInfoIcons[m_equipmentReplaceInfoIcons.Count-1].SetActive(true);
						RefershEquipmentReplaceInfoIcon(m_equipmentReplaceInfoIcons[m_equipmentReplaceInfoIcons.Count-1], m_currentReplaceEquipments[leftIndex+1], m_equipmentReplaceInfoIcons.Count-1);						
					}
				}
				
				// The arrows and the right-hand detail section then follow the new middle
				// candidate.
				RefreshEquipmentReplaceInfoIconArrows();
				
				// refresh info view on right
				RefreshEquipmentInfoSub(m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIcons.Count/2], m_equipmentNewInfo.transform.FindChild("Replace").gameObject);
				RefreshEquipmentReplaceInfoEquipButton(m_equipmentReplaceInfoIconName[m_equipmentReplaceInfoIconName.Count/2]);
			}
		}
	}
	
	/// <summary>
	/// Shows each arrow only when the slot next to the middle on that side holds a candidate. Each
	/// shown arrow gets that slot's index as its parameter, the same value that slot's icon button
	/// would send. Assumes there is at least one slot on each side of the middle.
	/// </summary>
	private void RefreshEquipmentReplaceInfoIconArrows() {
		int rightIconIndex = (m_equipmentReplaceInfoIcons.Count)/2 + 1;
		if(!string.IsNullOrEmpty(m_equipmentReplaceInfoIconName[rightIconIndex])) {
			// The renderer and collider are toggled rather than the object itself, so a hidden
			// arrow also stops taking clicks.
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_R/Arrow").renderer.enabled = true;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_R/Arrow").collider.enabled = true;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_R/Arrow").GetComponent<UIButton>().strParam = rightIconIndex.ToString();
		} else {
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_R/Arrow").renderer.enabled = false;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_R/Arrow").collider.enabled = false;
		}
		
		int leftIconIndex = (m_equipmentReplaceInfoIcons.Count)/2 - 1;
		if(!string.IsNullOrEmpty(m_equipmentReplaceInfoIconName[leftIconIndex])) {
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_L/Arrow").renderer.enabled = true;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_L/Arrow").collider.enabled = true;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_L/Arrow").GetComponent<UIButton>().strParam = leftIconIndex.ToString();
		} else {
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_L/Arrow").renderer.enabled = false;
			m_equipmentNewInfo.transform.FindChild("Replace/Icons/Arrow_L/Arrow").collider.enabled = false;
		}
	}
	
	/// <summary>
	/// The equip button receives the name of the candidate in the middle slot;
	/// RefreshEquipmentReplaceInfo sets which method the button calls.
	/// </summary>
	private void RefreshEquipmentReplaceInfoEquipButton(string name) {
		GameObject replaceGO = m_equipmentNewInfo.transform.FindChild("Replace").gameObject;
		UIButton replaceButton = replaceGO.transform.FindChild("Button/Button").GetComponent<UIButton>();
		replaceButton.strParam = name;
	}
	
	private void HideEquipmentReplaceInfo() {
		PlayHideSubMenuAnimation(m_equipmentNewInfo);
	}
	
	/// <summary>
	/// Opens the detail panel with its resource section enabled, along with the level-up section
	/// and both decorations.
	/// </summary>
	public void ShowEquipmentLevelUp(string EquipmentName) {
		ShowEquipmentInfo(EquipmentName, true);
		ShowEquipmentLevelUpInfo(EquipmentName);
		PlayShowSubMenuAnimation(m_equipmentDecorationUp);
		PlayShowSubMenuAnimation(m_equipmentDecorationBelow);
	}

	/// <summary>
	/// Hides the same parts that ShowEquipmentLevelUp opens, and first passes null to
	/// SetPanelAttributeText.
	/// </summary>
	public void HideEquipmentLevelUp() {
		SetPanelAttributeText(null);
		HideEquipmentInfo();
		HideEquipmentLevelUpInfo();
		PlayHideSubMenuAnimation(m_equipmentDecorationUp);
		PlayHideSubMenuAnimation(m_equipmentDecorationBelow);
	}
	
	private void ShowEquipmentInfo(string EquipmentName, bool showResource) {
		PlayShowSubMenuAnimation(m_equipmentInfo);
		// The fit-to-screen scaling of the panel's leaves is applied only on the first show; the
		// flag keeps later shows from repeating it.
		if(!m_equipmentInfoScaleFlag) {
			m_equipmentInfoScaleFlag = true;
			Global.ScaleAllLeavesToFitScreen(m_equipmentInfo.transform, m_connectingTime);			
		}
		RefreshEquipmentInfo(EquipmentName, showResource);
	}
	
	/// <summary>
	/// Fills the detail panel in three parts. It copies the icon from the weapon or outfit
	/// collection, fills the shared sections through RefreshEquipmentInfoSub with reroll buttons
	/// enabled, and optionally shows the upgrade resources.
	/// </summary>
	private void RefreshEquipmentInfo(string EquipmentName, bool showResource) {
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
		bool isWeapon = equipType == Actor.EquipEnum.Weapon;
		UpgradableEquipmentData equipmentData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
		
		// icon
		Transform icon = m_equipmentInfo.transform.FindChild("Icon/Icon");
		Transform equipIcon;
		if(isWeapon) {
			equipIcon = m_weaponCollect.transform.FindChild(equipmentData.m_icon);
		} else {
			equipIcon = m_outfitsCollect.transform.FindChild(equipmentData.m_icon);
		}
		icon.GetComponent<MeshRenderer>().material = equipIcon.GetComponent<MeshRenderer>().material;
		icon.GetComponent<PackedSprite>().SetUVs(equipIcon.GetComponent<PackedSprite>().GetUVs());
		
		// info
		RefreshEquipmentInfoSub(EquipmentName, m_equipmentInfo, true);

		// resource
		GameObject resource = m_equipmentInfo.transform.FindChild("Resource").gameObject;
		// Resources appear only when requested and a next upgrade level exists. They show the
		// player's gold, the icon of the next level's material, and how much of that material the
		// player holds.
		if(showResource) {
			UpgradableEquipmentData upgradeEquipmentData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName, null);
			if(upgradeEquipmentData != null) {
				resource.SetActive(true);
				resource.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>().Text = DataCache.CurrentPlayerInfo.GetRealGold().ToString();
				PackedSprite materialSprite = m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(upgradeEquipmentData.m_materialId)).GetComponent<PackedSprite>();
				resource.transform.FindChild("Material/MaterialIcon").GetComponent<PackedSprite>().SetUVs(materialSprite.GetUVs());
				resource.transform.FindChild("Material/MaterialNumText").GetComponent<SpriteText>().Text = DataCache.CurrentPlayerInfo.GetUpgradeMaterial((int)upgradeEquipmentData.m_materialId).ToString();
			} else {
				resource.SetActive(false);
			}
		} else {
			resource.SetActive(false);
		}
	}
	
	/// <summary>
	/// Writes the name, stars, level, base, special and extra attribute sections under root, which
	/// must contain the child paths used here. Both the detail panel and the replace panel's
	/// Replace node use it. hasRefresh controls only the per-attribute reroll buttons; when it is
	/// false, those buttons are left untouched.
	/// </summary>
	private void RefreshEquipmentInfoSub(string EquipmentName, GameObject root, bool hasRefresh = false) {
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
		bool isWeapon = equipType == Actor.EquipEnum.Weapon;
		UpgradableEquipmentData equipmentData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
		
		// name
		SpriteText nameInfo = root.transform.FindChild("NameLevel/Name").GetComponent<SpriteText>();
		// The quality colour prefix is placed before the localized name.
		nameInfo.Text = Global.GetColorViaQuality(equipmentData.m_quality) + DataTables.GetTextDataByID(equipmentData.m_name);
		
		// Star spacing scales with the screen but is capped at 40.
		float currentXSpace = 30 * Global.GetScaleXForFitScreen(m_connectingTime);
		if(currentXSpace > 40) {
			currentXSpace = 40;
		}
		// rank
		for(int i = 1; i <= Global.EquipmentMaxRank; ++ i) {
			bool display = i <= equipmentData.m_rank;
			EZScreenPlacement star = root.transform.FindChild("NameLevel/Stars/Star" + i).GetComponent<EZScreenPlacement>();
			star.gameObject.SetActive(display);
			if(display) {
				// The shown stars are centred on x = 0, with the first at (1 - rank) * space / 2.
				// With rank 3 and spacing 30, the stars land at -30, 0 and 30.
				star.PositionOnScreen(new Vector3((1 - equipmentData.m_rank)*currentXSpace/2 + (i-1)*currentXSpace, star.screenPos.y, star.screenPos.z));
			}
		}
		// level
		root.transform.FindChild("NameLevel/Level").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(93) + " " + equipmentData.m_level;
		
		// base attribute
		if(isWeapon) {
			// The weapon headline is attack power divided by attack interval, with one decimal,
			// followed by the same figure from the max data. For example, power 12 at interval 0.8
			// shows 15.0. The headline is left unchanged when no max data exists.
			UpgradableWeaponData weaponCustomMaxData = Global.GetWeaponMaxData(SelectCharacterType, EquipmentName);
			if(weaponCustomMaxData != null) {
				root.transform.FindChild("BaseAttribute/Title").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(993) + " " + (((UpgradableWeaponData)equipmentData).m_attackPower / ((UpgradableWeaponData)equipmentData).m_attackInteval).ToString("0.0") + " " + string.Format(DataTables.GetTextDataByID(1030), (weaponCustomMaxData.m_attackPower / weaponCustomMaxData.m_attackInteval).ToString("0.0"));
			}
			root.transform.FindChild("BaseAttribute/AttackSpeed").gameObject.SetActive(true);
			root.transform.FindChild("BaseAttribute/AttackSpeed").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(990) + "  " + ((UpgradableWeaponData)equipmentData).m_attackInteval;
			root.transform.FindChild("BaseAttribute/AttackPower").gameObject.SetActive(true);
			root.transform.FindChild("BaseAttribute/AttackPower").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + "  " + ((UpgradableWeaponData)equipmentData).m_attackPower.ToString("0.0");
		} else {
			// Outfits show hitpoints against their maximum and hide the two weapon-only lines.
			root.transform.FindChild("BaseAttribute/Title").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(8) + "  " + ((UpgradableOutfitData)equipmentData).m_hitpoint + " " + string.Format(DataTables.GetTextDataByID(1030), Global.GetOutfitMaxHitpoint(SelectCharacterType, EquipmentName).ToString("0.0"));
			root.transform.FindChild("BaseAttribute/AttackSpeed").gameObject.SetActive(false);
			root.transform.FindChild("BaseAttribute/AttackPower").gameObject.SetActive(false);
		}
		
		// special attribute
		if(isWeapon) {
			// m_attributeType picks the title and description texts at index m_attributeType - 1,
			// so it must lie between 1 and 4.
			int[] weaponBuffMenu = new int[] {983,
												984,
												985,
												986};
			int[] desWeaponBuffMenu = new int[] {979,
													980,
													981,
													982};
			root.transform.FindChild("Special/Title").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(978), DataTables.GetTextDataByID(weaponBuffMenu[equipmentData.m_attributeType - 1]));
			// The attribute number is shown as a whole percent, so 0.15 becomes 15%.
			root.transform.FindChild("Special/Description").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(desWeaponBuffMenu[equipmentData.m_attributeType - 1]), "" + System.Convert.ToInt32(equipmentData.m_attributeNumber * 100) + "%");
		} else {		
			// Outfit counterparts of the weapon text tables, indexed the same way.
			int[] buffMenu = new int[] {616,
										994,
										338,
										995};
			int[] desBuffMenu = new int[] { 996,
										997,
										998,
										999};
			root.transform.FindChild("Special/Title").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(978), DataTables.GetTextDataByID(buffMenu[equipmentData.m_attributeType - 1]));
			root.transform.FindChild("Special/Description").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(desBuffMenu[equipmentData.m_attributeType - 1]),"" + System.Convert.ToInt32(equipmentData.m_attributeNumber * 100) + "%");
		}
		
		// extra attribute
		List<PlayerInfo.ExtraAttribute> extraAttributes;
		if(isWeapon) {
			extraAttributes = DataCache.CurrentPlayerInfo.GetWeaponExtraAttribute((int)(SelectCharacterType), EquipmentName);
		} else {
			extraAttributes = DataCache.CurrentPlayerInfo.GetOutfitExtraAttribute((int)(SelectCharacterType), EquipmentName);
		}
		root.transform.FindChild("ExtraAttribute/Title").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(989);
		// Four rows are filled: one per extra attribute, then a single placeholder row, then
		// hidden rows. Attributes beyond the fourth are not shown.
		for(int i = 0; i < 4; ++ i) {
			SpriteText attribute = root.transform.FindChild("ExtraAttribute/Attribute" + (i+1)).GetComponent<SpriteText>();
			if(i < extraAttributes.Count) {
				attribute.gameObject.SetActive(true);
				float realValue = extraAttributes[i].value;
				// The colour tier is the value's share of the maximum counted in quarters, plus
				// one, clamped to 1..4. CriticalRate at quality 2 has a maximum of 12%, so a value
				// of 0.05 gives 0.05 / 0.12 / 0.25 = 1.67, which truncates to 1 and yields tier 2.
				float maxRealAttribute = GetMaxExtraAttribute(extraAttributes[i].type, equipmentData.m_quality) / 100f;
				int quality = (int)(realValue/maxRealAttribute/0.25f) + 1;
				if(quality < 1) quality = 1;
				if(quality > 4) quality = 4;
				attribute.Text = Global.GetColorViaQuality(quality) + DataTables.GetTextDataByID(Attribute.AttributeName[(int)extraAttributes[i].type]) + "+" + (realValue*100).ToString("0.0") + "%" + string.Format(DataTables.GetTextDataByID(1030), ("" + GetMaxExtraAttribute(extraAttributes[i].type, equipmentData.m_quality) + "%"));

				if(hasRefresh) {
					Transform button = root.transform.FindChild("ExtraAttribute/Button" + (i+1));
					button.gameObject.SetActive(true);
					button.FindChild("Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1044);
					// The parameter packs the name, row index and label joined by '|';
					// RefreshExtraAttribute splits them back in that order.
					button.FindChild("Button").GetComponent<UIButton>().strParam = EquipmentName + "|" + i + "|" + DataTables.GetTextDataByID(Attribute.AttributeName[(int)extraAttributes[i].type]) + "+" + System.Convert.ToInt32(extraAttributes[i].value*100) + "%";
				}
			} else if (i == extraAttributes.Count) {
				// The row right after the last attribute shows a fixed text and has no reroll
				// button.
				attribute.gameObject.SetActive(true);
				attribute.Text = DataTables.GetTextDataByID(992);
				
				if(hasRefresh) {
					Transform button = root.transform.FindChild("ExtraAttribute/Button" + (i+1));
					button.gameObject.SetActive(false);
				}
			} else {
				attribute.gameObject.SetActive(false);
				
				if(hasRefresh) {
					Transform button = root.transform.FindChild("ExtraAttribute/Button" + (i+1));
					button.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Asks for confirmation before a reroll, quoting the price and the attribute label. On
	/// confirmation, the dialog calls RefreshExtraAttributeSub with only the name and index.
	/// </summary>
	private void RefreshExtraAttribute(string param) {
		string [] parameters = param.Split('|');
		WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(1044) + DataTables.GetTextDataByID(1043), WarningDialog.IconType.Currency, "Hard_6", Global.extraAttributeRefreshPrice.ToString(), string.Empty, string.Format(DataTables.GetTextDataByID(1045), parameters[2], Global.extraAttributeRefreshPrice), this, "RefreshExtraAttributeSub", (parameters[0] + "|" + parameters[1]), string.Empty);
	}
	
	/// <summary>
	/// Closes the dialog and, only when network data is in use, requests the reroll with the
	/// player's uuid, the equipment name and the row index; otherwise the reroll does nothing.
	/// </summary>
	private void RefreshExtraAttributeSub(string param) {
		WarningDialog.Active.HideWarningDialog();

		if(NetworkRequestUtils.UsingNetworkData) {
			string [] parameters = param.Split('|');
			NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_RefreshExtraAttribute, new NetworkRequestUtils.HttpResponse(RefreshExtraAttributeDone), new string[] {DataCache.CurrentUuid, parameters[0], parameters[1]});
		}
	}

    /// <summary>
    /// Handles the reroll response; a failed request or an empty body changes nothing.
    /// </summary>
    private void RefreshExtraAttributeDone(bool done, string param, Dictionary<string, string> parameters) {
        if (!done)
            return;

        if (!string.IsNullOrEmpty(param)) {
            JsonData root = JsonMapper.ToObject(param);

            // Player info is updated from the response before the result is checked, so it is
            // applied on the gem-shortage path as well.
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(root);

            if (root.Keys.Contains("result") && root["result"].ToString().Equals("gem not enough")) {
                WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red, 4);
            }
            else {
                // The equipment name is read from the parameters dictionary under equipmentName.
                // The panel is refreshed, the texts are updated, and the equipment is re-applied
                // to the selected character's actor.
                RefreshEquipmentInfoSub(parameters["equipmentName"], m_equipmentInfo, true);
                UpdateText();

                Actor selectCharacterActor = m_selectCharacter.GetComponent<Actor>();
                selectCharacterActor.ChangeEquip(parameters["equipmentName"], Global.GetEquipTypeWithName(parameters["equipmentName"]), false, 0);
            }
        }
    }
	
	/// <summary>
	/// Returns the maximum extra attribute as a whole percent for an equipment quality. It is 4 + 4
	/// * quality for the six rate and bonus types, 10 + 10 * quality for critical damage, and 0
	/// otherwise; quality 3 therefore gives 16 and 40.
	/// </summary>
	private int GetMaxExtraAttribute(Attribute.AttributeEnum type, int quality) {
		switch(type) {
			case Attribute.AttributeEnum.CriticalRate:
			case Attribute.AttributeEnum.DodgeRate:
			case Attribute.AttributeEnum.HitRate:
			case Attribute.AttributeEnum.ExtraHp:
			case Attribute.AttributeEnum.ExtraAttackPower:
			case Attribute.AttributeEnum.ExtraAttackSpeed:
				return 4 + quality * 4;
			case Attribute.AttributeEnum.CriticalDamage:
				return 10 + quality * 10;
			default:
				return 0;
		}
	}
	
	private void HideEquipmentInfo() {
		PlayHideSubMenuAnimation(m_equipmentInfo);
	}
}

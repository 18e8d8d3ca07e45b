/*
 * On Start, pairs each ability pack in the shop database with the serialized UI entry at the same
 * index, skipping packs beyond the entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityElementsController : MonoBehaviour {

  [SerializeField]
  private List<PackAbilityUI> packAbility;

  void Start() {
    Initialize();
  }

  void Initialize() {
    var packsList = ShopItemManager.Instance.ShopItemDatabase.abilities;
    int n = packAbility.Count;
    for (int i = 0; i < packsList.Count; i++) {
      if (n > i)
        packAbility[i].Initialize(packsList[i]);
    }
  }

}

/*
 * Shows a popup describing one ability: its icon, name and description. It is reached through
 * static methods that use a single scene instance registered in Awake. InitAndShow picks the icon
 * settings for the ability and fills the text from the ability's shop item. It then shows the
 * cloud, fades the background in, turns off menu gestures and enables the UI blocker. Hide
 * reverses each of these steps, so calls should come in show/hide pairs.
 */
using System;
using UnityEngine;

public class AbilityDescriptionCloud : MonoBehaviour
{
    [SerializeField]
    private Transform icon;
    [SerializeField]
    private TextMesh labelName;
    [SerializeField]
    private TextMesh labelDesc;
    [SerializeField]
    private ShowHideObjectSpecial mover;
    [SerializeField]
    private AbilityIconInfo[] abilityIconInfo;
    
    /// <summary>
    /// Set by the first instance to wake; the static methods need it to be set.
    /// </summary>
    private static AbilityDescriptionCloud Instance { get; set; }

    public static void InitAndShow(EAbility ability)
    {
        Instance.InitIcon(ability);
        ShopItem sh = ShopItemManager.Instance.ShopItemDatabase.GetAbility(ability);        
        Text.SetItemNameAndDesc(sh.uniqueIdentifier, Instance.labelName, Instance.labelDesc);
        Instance.mover.Show(true, false);
        BackgroundFade.Show(true);
        MainMenuController.SetActiveGesture(false);
        UIBlocker.SetState(true);
    }

    public static void HideWindow()
    {
        Instance.Hide();
    }

    public void Hide()
    {
        mover.Show(false, false);
        BackgroundFade.Show(false);
        MainMenuController.SetActiveGesture(true);
        UIBlocker.SetState(false);
    }

    private void InitIcon(EAbility ability)
    {
        foreach (AbilityIconInfo iconInfo in abilityIconInfo)
        {
            if (iconInfo.Ability == ability)
            {
                // The icon texture, scale and local position come from the first entry with a
                // matching ability. With no match, a warning is logged and the icon keeps its
                // previous look.
                Renderer rend = icon.renderer;
                if (rend != null)
                {
                    rend.material.mainTexture = iconInfo.Texture;
                }
                icon.localScale = iconInfo.TextureSize;
                icon.localPosition = iconInfo.TextureLocalPosition;
                return;
            }
        }
        Debug.LogWarning("Ebility not found : " + ability);
    }

    #region Unity
    private void Awake()
    {
        if (Instance != null)
        {
            // A second instance destroys only this component, not its GameObject, and leaves
            // Instance unchanged.
            Debug.LogWarning(name + " 2 object in scene!!! ");
            Destroy(this);
            return;
        }
        Instance = this;
    }
    #endregion

    [Serializable]
    private class AbilityIconInfo
    {
        [SerializeField]
        private Texture texture;
        public Texture Texture { get { return texture; } }

        [SerializeField]
        private Vector3 localTexturePosition;
        [SerializeField]
        private Vector3 textureSize;
        [SerializeField]
        private EAbility ability;
        public EAbility Ability { get { return ability; } }
        public Vector3 TextureSize { get { return textureSize; } }
        public Vector3 TextureLocalPosition { get { return localTexturePosition; } }
    }

}

// Part of the host's book scene ("FlippyBook"): the contents of the shop and profile pages and the pop-ups they
// open, as the scene file held them. A page element lies at (x, y) on its page (x from the spine, y from the
// bottom; a page is 5 wide and 6 high) and stands up when its page opens; its button is pressable while it stands.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VictoryWindow;

internal static class BookPages
{
    /// <summary>The skins a spread of the skins section shows: a page of stands on each of its two pages.</summary>
    const int SkinsPerPage = 15;

    /// <summary>Where a pop-up's cloud waits, below the view.</summary>
    static readonly Vector3 CloudHidden = new Vector3(0, -10, 0);

    static readonly EAbility[] Abilities = { EAbility.Stop, EAbility.Thrust, EAbility.Float, EAbility.Iron, EAbility.Magnet };

    /// <summary>
    /// Places the page elements of a spread's section on it, the spread being the nth of its section. The shop's
    /// pages show the items of the shop's database (a manager of the boot scene); the skins run on over the
    /// section's spreads, the other contents stand on the section's first spread.
    /// </summary>
    internal static void Fill(PageSpreadSetup spread, int nth, Camera camera)
    {
        ShopItemDatabase shop = ShopItemManager.Instance != null ? ShopItemManager.Instance.ShopItemDatabase : null;
        if (spread.section == EBookSection.ShopSkins && shop != null)
        {
            Skins(spread.left, shop.skins, nth * 2 * SkinsPerPage);
            Skins(spread.right, shop.skins, (nth * 2 + 1) * SkinsPerPage);
        }
        if (nth > 0) return;
        switch (spread.section)
        {
            case EBookSection.MainMenu:
                SoundSettings(spread.right, camera);
                break;
            case EBookSection.ShopAbilities:
                if (shop != null) AbilityPacks(spread, shop);
                break;
            case EBookSection.ShopCoins:
                CoinPacks(spread);
                OfferCard(spread.right);
                break;
            case EBookSection.ProfileInvitation:
                FacebookPage(spread.right);
                break;
            case EBookSection.ProfileAchievements:
                Counts(spread.left);
                break;
        }
    }

    /// <summary>
    /// The pop-ups of the shop pages, beside the book: the ability description, the cloud that asks for coins
    /// when a purchase lacks them, each closed by its button or the back key, the blocker of the UI behind them,
    /// and the offer wall's visibility with its back key.
    /// </summary>
    internal static void Build(Camera camera)
    {
        GameObject popups = new GameObject("pop-ups");
        GameObject blocker = Scenes.SceneChild(popups, "ui blocker");
        // Just behind the clouds: it takes the taps meant for the book.
        GameObject shield = Scenes.SceneChild(blocker, "shield");
        shield.transform.localPosition = new Vector3(0, 0, 0.5f);
        shield.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0.1f);
        shield.SetActive(false);
        Scenes.Add<UIBlocker>(blocker, "obj", shield);

        ShowHideObjectSpecial mover;
        GameObject ability = Cloud(popups, "ability description cloud", "Hide", out mover);
        Transform icon = Scenes.SceneChild(mover.Obj.gameObject, "icon").transform;
        Scenes.Drawn(icon.gameObject);
        Type infoType = typeof(AbilityDescriptionCloud).GetNestedType("AbilityIconInfo", BindingFlags.NonPublic);
        Array infos = Array.CreateInstance(infoType, Abilities.Length);
        for (int i = 0; i < Abilities.Length; i++)
        {
            object info = Activator.CreateInstance(infoType, true);
            Engine.Set(info, "ability", Abilities[i]);
            Engine.Set(info, "texture", new Texture2D(2, 2) { name = "icon " + Abilities[i] });
            Engine.Set(info, "textureSize", Vector3.one);
            infos.SetValue(info, i);
        }
        Scenes.Add<AbilityDescriptionCloud>(ability, "icon", icon, "labelName", Label(mover.Obj.gameObject, "name"),
            "labelDesc", Label(mover.Obj.gameObject, "description"), "mover", mover, "abilityIconInfo", infos);

        GameObject purchase = Cloud(popups, "purchase cloud", "Close", out mover);
        PurchaseCloud cloud = Scenes.Add<PurchaseCloud>(purchase, "mover", mover, "labelMissingMoney", Label(mover.Obj.gameObject, "missing coins"));
        Scenes.Add<CustomMoneyCloudBehaviour>(purchase, "purchaseCloud", cloud);
        // The whole in front of the camera, over the book.
        popups.transform.parent = camera.transform;
        popups.transform.localPosition = new Vector3(0, 0, 5);
        popups.transform.localRotation = Quaternion.identity;

        GameObject wall = new GameObject("offer wall");
        Advertisement advertisement = wall.AddComponent<Advertisement>();
        EscapeBee7ViewController back = Scenes.Add<EscapeBee7ViewController>(wall, "m_Advertisement", advertisement);
        back.m_Receiver = Bee7.Bee7GameWallPlugin.SharedInstance.gameObject;
        back.m_Message = "onBackPressed";
    }

    /// <summary>
    /// A cloud that slides up from below into view: its body (the mover's object) with a close button that
    /// sends the cloud the message, and the back key sending it the same while the cloud is out.
    /// </summary>
    static GameObject Cloud(GameObject parent, string name, string close, out ShowHideObjectSpecial mover)
    {
        GameObject cloud = Scenes.SceneChild(parent, name);
        Transform body = Scenes.SceneChild(cloud, "body").transform, hidden = Scenes.SceneChild(cloud, "hidden").transform;
        body.localPosition = hidden.localPosition = CloudHidden;
        mover = Scenes.Add<ShowHideObjectSpecial>(cloud, "obj", body, "show", Scenes.SceneChild(cloud, "shown").transform, "hide", hidden);
        mover.time = 0.5f;
        GameObject button = Scenes.SceneChild(body.gameObject, "close");
        button.AddComponent<BoxCollider>();
        ButtonMessage message = button.AddComponent<ButtonMessage>();
        message.useUICamera = false;
        message.overrideReceiver = cloud;
        message.messageWhenTapped = close;
        EscapeCloudController back = Scenes.Add<EscapeCloudController>(cloud, "m_ShowHideObject", mover);
        back.m_Receiver = cloud;
        back.m_Message = close;
        return cloud;
    }

    /// <summary>
    /// A page of skins from the first given, five in a row: each stands on the page with the egg in its skin,
    /// plays its unlock effect the first time it stands up unlocked, and carries a shop stand marked while its
    /// skin is locked; the page's stands controller pages through the skins.
    /// </summary>
    static void Skins(PageSpreadSide page, List<ShopItem> skins, int first)
    {
        if (first >= skins.Count) return;
        GameObject effect = Engine.CreatePrefab("skin unlock effect");
        effect.AddComponent<ParticleSystem>();
        List<ItemStand> stands = new List<ItemStand>();
        for (int i = 0; i < SkinsPerPage && first + i < skins.Count; i++)
        {
            ShopItem skin = skins[first + i];
            PageElement element = Element(page.gameObject, skin.uniqueIdentifier, 0.6f + 0.95f * (i % 5), 0.3f + 1.9f * (i / 5), 0.8f, 1.5f, true);
            Scenes.Add<SkinElement>(element.gameObject, "itemIdentifier", skin.uniqueIdentifier);
            GameObject egg = Scenes.SceneChild(element.gameObject, "egg");
            egg.AddComponent<MeshFilter>();
            egg.AddComponent<MeshRenderer>().sharedMaterial = skin.skinData != null ? skin.skinData.material : null;
            element.gameObject.AddComponent<PageElementChild>().child = egg.transform;
            Scenes.Add<SkinAnimatedBookElement>(element.gameObject, "effectPrefab", effect);
            GameObject stand = Scenes.SceneChild(element.gameObject, "stand");
            // Its lock made first, so that it turns with the stand.
            GameObject lockSign = Scenes.SceneChild(stand, "lock");
            stand.transform.localEulerAngles = new Vector3(90, 0, 0);
            stands.Add(Scenes.Add<ItemStand>(stand, "itemIdentifier", skin.uniqueIdentifier, "lockedSign", lockSign));
        }
        Scenes.Add<SkinStandsController>(page.gameObject, "pageTitleText", EText.ShopTitleSkins).Stands = stands;
    }

    /// <summary>
    /// A pack of each ability of the shop, three on the left page and two on the right: its name, its uses
    /// left, its price tiers (tapped once to arm, again to buy) and its button to the ability's description.
    /// </summary>
    static void AbilityPacks(PageSpreadSetup spread, ShopItemDatabase shop)
    {
        GameObject particles = Engine.CreatePrefab("ability bought effect");
        particles.AddComponent<ParticleSystem>();
        List<PackAbilityUI> packs = new List<PackAbilityUI>();
        for (int i = 0; i < shop.abilities.Count; i++)
        {
            PageSpreadSide page = i < 3 ? spread.left : spread.right;
            PageElement pack = Element(page.gameObject, "pack " + shop.abilities[i].uniqueIdentifier, 2.5f, 0.4f + 1.9f * (i % 3), 4.6f, 1.7f, true);
            List<AbilityElement> tiers = new List<AbilityElement>();
            for (int t = 0; t < 3; t++)
            {
                GameObject tier = Element(pack.gameObject, "tier " + t, -1.5f + 1.1f * t, 0.1f, 1f, 1f, false).gameObject;
                Button(tier, tier, "Click");
                GameObject buy = Scenes.SceneChild(tier, "buy");
                tiers.Add(Scenes.Add<AbilityElement>(tier, "itemValueLabel", Label(tier, "uses"), "priceLabel", Label(tier, "price"),
                    "priceMover", Moved(tier, "price mover"), "buyLabel", buy, "buyLabelMover", Moved(tier, "buy mover"),
                    "lockIcon", Scenes.SceneChild(tier, "lock")));
            }
            Button(Element(pack.gameObject, "info", 1.9f, 0.6f, 0.5f, 0.5f, false).gameObject, pack.gameObject, "InfoClick");
            packs.Add(Scenes.Add<PackAbilityUI>(pack.gameObject, "items", tiers, "currentAbilityCount", Label(pack.gameObject, "uses left"),
                "abilityNameLabel", Label(pack.gameObject, "name"), "particlesPrefab", particles));
        }
        Scenes.Add<AbilityElementsController>(spread.gameObject, "packAbility", packs);
    }

    /// <summary>The coin packs of the store, four on each page, cheapest first: the coins each gives and its price.</summary>
    static void CoinPacks(PageSpreadSetup spread)
    {
        for (int i = 0; i < 8; i++)
        {
            PageSpreadSide page = i < 4 ? spread.left : spread.right;
            GameObject pack = Element(page.gameObject, "coin pack " + i, 1.3f + 2.4f * (i % 2), 0.4f + 2f * (i % 4 / 2), 2f, 1.8f, true).gameObject;
            Button(pack, pack, "Click");
            Scenes.Add<InAppElement>(pack, "inAppIndex", i, "rewardLabel", Label(pack, "coins"), "costLabel", Label(pack, "price"));
        }
        Scenes.Add<InAppElementsController>(spread.gameObject, "elements", new List<InAppElement>());
    }

    /// <summary>
    /// The offer wall's card above the coin packs, hidden until an offer is shown on it: the offer's title,
    /// description and icon; a tap opens the offer's address.
    /// </summary>
    static void OfferCard(PageSpreadSide page)
    {
        GameObject board = Element(page.gameObject, "offer board", 2.5f, 4.4f, 4.6f, 1.4f, true).gameObject;
        GameObject card = Scenes.SceneChild(board, "offer");
        card.AddComponent<BoxCollider>().size = new Vector3(4.6f, 0.1f, 1.4f);
        ButtonMessage tap = card.AddComponent<ButtonMessage>();
        tap.useUICamera = false;
        tap.messageWhenTapped = "OnClick";
        SingleAdvertisement advertisement = card.AddComponent<SingleAdvertisement>();
        advertisement.title = Label(card, "title").gameObject.AddComponent<TextMeshFormatter>();
        advertisement.description = Label(card, "description").gameObject.AddComponent<TextMeshFormatter>();
        advertisement.icon = Scenes.Drawn(Scenes.SceneChild(card, "icon"));
        card.SetActive(false);
    }

    /// <summary>
    /// The settings on the main menu's right page: the sound's button (muted or not, with its icon) and its
    /// slider, whose knob stands on one of five notches, tapped through the camera.
    /// </summary>
    static void SoundSettings(PageSpreadSide page, Camera camera)
    {
        GameObject toggle = Element(page.gameObject, "sound", 1f, 4.6f, 1f, 1f, true).gameObject;
        Button(toggle, toggle, "ToggleSound");
        SoundToggle sound = toggle.AddComponent<SoundToggle>();
        sound.enable = new Texture2D(2, 2) { name = "sound on" };
        sound.disable = new Texture2D(2, 2) { name = "sound off" };
        sound.iconRenderer = Scenes.Drawn(Scenes.SceneChild(toggle, "icon"));

        GameObject slider = Element(page.gameObject, "sound volume", 3.2f, 4.6f, 2.8f, 1f, true).gameObject;
        List<SliderItemGraduation> notches = new List<SliderItemGraduation>();
        for (int i = 0; i < 5; i++)
        {
            GameObject notch = Scenes.SceneChild(slider, "notch " + i);
            notch.transform.localPosition = new Vector3(-1.2f + 0.6f * i, 0, 0.5f);
            notch.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.8f);
            notches.Add(notch.AddComponent<SliderItemGraduation>());
            notches[i].graduation = i;
        }
        SoundSlider volume = Scenes.Add<SoundSlider>(slider, "mainCamera", camera, "slider", Scenes.SceneChild(slider, "knob"), "SliderItems", notches);
        volume.firstPositionGraduation = notches[0].transform.localPosition;
        volume.lastPositionGraduation = notches[4].transform.localPosition;
    }

    /// <summary>
    /// The player's social page: the picture (the cover while not logged in), the name or the call to log in,
    /// and the buttons that log in and invite friends.
    /// </summary>
    static void FacebookPage(PageSpreadSide page)
    {
        GameObject go = Scenes.SceneChild(page.gameObject, "facebook");
        PageElementMesh avatar = Element(go, "avatar", 2.5f, 3f, 1.5f, 1.5f, true).gameObject.AddComponent<PageElementMesh>();
        TextMesh name = Label(Element(go, "name", 2.5f, 2.4f, 3f, 0.5f, true).gameObject, "label");
        Scenes.Add<FBBookPage>(go, "avatarMesh", avatar, "message", name.gameObject.AddComponent<TextMeshFormatter>(),
            "defaultTexture", new Texture2D(2, 2) { name = "profile cover" }, "normalLabelMaterial", new Material((Shader)null),
            "grayScaleMaterial", new Material((Shader)null), "labelRenderer", name.renderer);
        Button(Element(go, "login", 1.5f, 1f, 1.5f, 0.8f, true).gameObject, go, "FbLogin");
        Button(Element(go, "invite", 3.5f, 1f, 1.5f, 0.8f, true).gameObject, go, "InviteFrield");
    }

    /// <summary>The player's counts: achievements reached of all, levels played of all.</summary>
    static void Counts(PageSpreadSide page)
    {
        TextMesh achievements = Label(Element(page.gameObject, "achievements", 2.5f, 3.5f, 4f, 0.6f, true).gameObject, "label");
        achievements.gameObject.AddComponent<TextMeshFormatter>();
        achievements.gameObject.AddComponent<SetAmountAchievements>().text = EText.Achievements_0_1;
        TextMesh levels = Label(Element(page.gameObject, "levels", 2.5f, 2.5f, 4f, 0.6f, true).gameObject, "label");
        levels.gameObject.AddComponent<TextMeshFormatter>();
        levels.gameObject.AddComponent<SetAmountCompletedLevels>().text = EText.LevelCompleted_0_1;
    }

    /// <summary>A page element (nested in another when its parent is one), standing up with its page if stand.</summary>
    static PageElement Element(GameObject parent, string name, float x, float y, float width, float height, bool stand)
    {
        GameObject go = Scenes.SceneChild(parent, name);
        PageElement element = Scenes.Add<PageElement>(go, "pagePosition", new Vector3(x, y, 0), "pageSize", new Vector3(width, height, 0));
        if (stand) go.AddComponent<PageStand>();
        return element;
    }

    /// <summary>The button of a page element: a tap sends the target the message.</summary>
    static void Button(GameObject element, GameObject target, string message)
    {
        Scenes.Add<PageButton>(element, "target", target, "message", message);
    }

    static TextMesh Label(GameObject parent, string name)
    {
        return Scenes.Lettered(Scenes.SceneChild(parent, name));
    }

    /// <summary>A show/hide mover that only tracks its state (no poses to move).</summary>
    static ShowHideObject Moved(GameObject parent, string name)
    {
        return Scenes.Add<ShowHideObject>(Scenes.SceneChild(parent, name), "usePosition", false);
    }
}

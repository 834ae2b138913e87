/*
 * Builds the shop, achievements and daily-prize windows as UI objects with the exact child names
 * their managers search for, then binds the managers' serialized fields by reflection through Set.
 * WeaponNames supplies the ordered names shared by the shop toggles and BuildWeapons, so shop
 * toggle i and weapon i match. Counts come from the Resources assets when they load and from fixed
 * defaults otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>Shop item names, from the shop asset (weapons are named like them).</summary>
    static List<string> WeaponNames()
    {
        List<string> names = new List<string>();
        // A missing or differently typed asset leaves items null, and the list is then built from
        // generated names alone.
        ShopItems items = Resources.Load("Shop/ShopItems") as ShopItems;
        if (items != null)
            for (int i = 0; i < items.Length; i++) names.Add(items[i].name);
        // Pads with generated names up to 102 entries: with an asset of 95 items, Weapon95 through
        // Weapon101 are added. An asset of 102 or more items adds none, so the list can be longer
        // than 102.
        for (int i = names.Count; i < 102; i++) names.Add("Weapon" + i);
        return names;
    }

    /// <summary>
    /// The weapons shop: nine groups holding the 102 toggles in order (each with the children
    /// InitGroup binds and a Number text of i+1), the buttons and the spec images.
    /// </summary>
    static void BuildShop()
    {
        ShopManager shop = shopGo.GetComponent<ShopManager>();
        GameObject scroll = Go("Scroll", weaponsPanel);
        AutoScroller scroller = scroll.AddComponent<AutoScroller>();
        RectTransform content = Ui("Content", scroll.transform);
        content.offsetMin = new Vector2(0, 0);
        content.offsetMax = new Vector2(5304, 0);
        Set(scroller, "rect", content);
        Set(scroller, "swipeSens", 60f);
        BetterToggleGroup group = content.gameObject.AddComponent<BetterToggleGroup>();
        Set(shop, "toggleGroup", group);

        string[] groups = { "groupL", "groupL2", "groupM", "groupH", "groupM2", "groupM3", "groupM4", "groupM5", "groupM6" };
        int perGroup = 12, index = 0;
        List<Toggle> toggles = new List<Toggle>();
        List<string> names = WeaponNames();
        for (int g = 0; g < groups.Length; g++)
        {
            // Substring(5) drops the leading "group", so groupL2 gives an object named L2, while
            // the full name selects the ShopManager field.
            Transform gr = Go(groups[g].Substring(5), content).transform;
            Set(shop, groups[g], gr);
            // The first eight groups take 12 each (96 toggles) and the last takes the rest. With
            // 102 names it gets 6, and with more names it takes all of the extra ones.
            int count = g == groups.Length - 1 ? names.Count - index : perGroup;
            for (int k = 0; k < count; k++, index++)
            {
                GameObject item = Go(names[index], gr);
                Toggle t = item.AddComponent<Toggle>();
                t.group = group;
                toggles.Add(t);
                Img("Background", item.transform);
                Label("Price", item.transform);
                Img("New", item.transform);
                Img("Video", item.transform);
                Img("USD", item.transform);
                Img("Sale", item.transform);
                // index runs across all groups, so Number reads 1 to 102 in the same order as the
                // toggles list handed to the scroller.
                Label("Number", item.transform, (index + 1).ToString());
            }
        }
        Set(scroller, "toggles", toggles);

        Transform panel = weaponsPanel;
        foreach (string b in new[] { "buyButton", "getCoinsButton", "watchAdsButton", "buyButtonUSD", "playButton", "siteButton",
                                     "lockedButton", "dailyPrizeButton" })
        {
            // The object is named with its first letter raised (buyButton becomes BuyButton). Set
            // receives the GameObject, and Convert turns it into whatever type the field declares.
            GameObject go = Go(char.ToUpper(b[0]) + b.Substring(1), panel);
            go.AddComponent<Button>();
            Label("Text", go.transform);
            Set(shop, b, go);
        }
        Set(shop, "weaponName", Label("WeaponName", panel));
        foreach (string im in new[] { "openL", "openM", "openH", "closeM", "closeH", "openX1", "openX2", "openX3", "closeX2", "closeX3", "logo" })
            Set(shop, im, Img(im, panel));
        Set(shop, "saleRatio", 0.3f);
        Set(shop, "buyParticles", Go("BuyParticles", panel).AddComponent<ParticleSystem>());
        Set(shop, "loadingGo", Go("Loading", panel, false));
    }

    /// <summary>Achievement toggles (one per asset entry) with New and Background/Icon, Background/Checkmark.</summary>
    static void BuildAchievements()
    {
        AchivmentsManager am = achivGo.GetComponent<AchivmentsManager>();
        Transform content = Go("Content", achivPanel).transform;
        BetterToggleGroup group = content.gameObject.AddComponent<BetterToggleGroup>();
        Set(am, "toggleGroup", group);
        Transform g = Go("Group", content).transform;
        Set(am, "group", g);
        AchivmentsItems items = Resources.Load("Achivments/AchivmentsItems") as AchivmentsItems;
        // Twenty toggles are made when the asset fails to load.
        int count = items != null ? items.Length : 20;
        Dictionary<int, string> social = new Dictionary<int, string>();
        for (int i = 0; i < count; i++)
        {
            GameObject item = Go("Achivment" + i, g);
            Toggle t = item.AddComponent<Toggle>();
            t.group = group;
            Img("New", item.transform);
            Transform bg = Go("Background", item).transform;
            Img("Icon", bg);
            Img("Checkmark", bg);
        }
        Set(am, "rewardButton", Go("RewardButton", achivPanel).AddComponent<Button>());
        Set(am, "rewardText", Label("RewardText", achivPanel));
        Set(am, "discription", Label("Discription", achivPanel));
        Set(am, "preview", Img("Preview", achivPanel));
        Set(am, "fadeImage", Img("AchivFade", achivPanel));
        // The link goals' own toggles: rate 4, Facebook 5, Twitter 6, Instagram 7 (AchivmentsControl).
        string[] links = { "rateToggle", "fbToggle", "twToggle", "instToggle" };
        for (int i = 0; i < links.Length; i++)
            Set(am, links[i], g.GetChild(4 + i).GetComponent<Toggle>());

        // The unlocked-achievement pop-up queue: its animator calls Send (next reward) when shown.
        GameObject pop = PopUp("PopUpAchivments", canvas.transform);
        // The same object is bound as both popUp and popUpUnlocked, and BuildPrizes later adds the
        // open and close states to its animator.
        Set(am, "popUp", pop);
        Set(am, "popUpUnlocked", pop);
        Set(am, "popUpAnim", pop.GetComponent<Animator>());
        Set(am, "popUpDiscription", Label("PopUpDiscription", pop.transform));
        Set(am, "popUpPreview", Img("PopUpPreview", pop.transform));
        PopUpAchivmentsReciver rec = pop.AddComponent<PopUpAchivmentsReciver>();
        Set(rec, "manager", am);
    }

    /// <summary>The daily prize: seven slots with their named children; the control stays on an active object.</summary>
    static void BuildDailyPrize()
    {
        // Created as a root object rather than under dailyPanel.
        GameObject go = Go("DailyPrizeControl");
        DailyPrizeControl dp = go.AddComponent<DailyPrizeControl>();
        Transform gifts = Go("AllGifts", dailyPanel).transform;
        DailyPrizeItems items = Resources.Load("DailyPrize/DailyPrizeItems") as DailyPrizeItems;
        int count = items != null ? items.Length : 7;
        for (int i = 0; i < count; i++)
        {
            Transform slot = Go("Day" + (i + 1), gifts).transform;
            Img("GiftImage", slot);
            Image border = Img("BorderImage", slot);
            // Each border gets its own animator with idle, current and claimed states, entered by
            // triggers of those names.
            Anim(border.gameObject, "idle", "current", "claimed");
            Img("CheckImage", slot);
            Img("MaskImage", slot);
            Img("ArrowImage", slot);
            Label("CoinsCountText", slot);
            Label("StatusText", slot);
            Go("Glow", slot, false);
        }
        Set(dp, "allGifts", gifts);
        Set(dp, "dailyPrizeAnimator", Anim(Go("Prize", dailyPanel), "idle", "open"));
        GameObject weaponGo = Go("PrizeWeapons", dailyPanel, false);
        // 102 inactive children, W0 to W101, one per weapon index.
        for (int i = 0; i < 102; i++) Go("W" + i, weaponGo, false);
        Set(dp, "weaponGo", weaponGo);
        Set(dp, "coinsParticlesGo", Go("CoinsParticles", dailyPanel));
        // Go already returned this object to Set; Find fetches it again by name so that the
        // ParticleSystem can be added.
        dailyPanel.Find("CoinsParticles").gameObject.AddComponent<ParticleSystem>();
        Set(dp, "typeText", Label("TypeText", dailyPanel));
        Set(dp, "coinsAmountText", Label("CoinsAmountText", dailyPanel));
        // Each object is named exactly as the field it fills.
        foreach (string n in new[] { "buttonGet", "buttonOk", "dailyTextGo", "particlesGo", "coinsAmountGroup", "bgLightGo" })
            Set(dp, n, Go(n, dailyPanel));
        // The H, M and S labels are bound to the timer's own DailyPrizeTimer, and only the timer
        // object itself goes to DailyPrizeControl.
        GameObject timer = Go("Timer", dailyPanel);
        DailyPrizeTimer dt = timer.AddComponent<DailyPrizeTimer>();
        Set(dt, "textH", Label("H", timer.transform));
        Set(dt, "textM", Label("M", timer.transform));
        Set(dt, "textS", Label("S", timer.transform));
        Set(dp, "timerGo", timer);
    }
}

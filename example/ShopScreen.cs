/*
 * Builds the shop screen prefab that Canvas registers for ShopScreen. A UiScreenVitrine gets a
 * snapping scroller of skin pages with three page dots, a group title per skin group, a pulsing
 * unlock button, a gift button, a gems label and a flying-gems effect. Page makes the scroller's
 * cell, a GroupPlayersView with one tile template, and FlyingGems makes the CurrencyAnimating that
 * runs from the gift button to the gems label. Members are reached by string name, including a
 * non-public nested type found through reflection.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>The shop screen prefab: pages of skin tiles, unlock and gift buttons, flying gems.</summary>
    public static partial class Screens
    {
        static GameObject Shop()
        {
            var shop = Screen<UiScreenVitrine>(EUIType.ShopScreen, out var content);
            var panel = Ui("Pages", content);
            var scroller = Ui("Scroller", panel.transform).Add<EnhancedScroller>();
            scroller.snapping = true;
            // Exactly three dots, handed to GroupPlayersPanel as scrollPageDots.
            var dots = new List<Image> { Picture("Dot0", panel.transform), Picture("Dot1", panel.transform), Picture("Dot2", panel.transform) };
            var pages = panel.Add<GroupPlayersPanel>().Set("bgBlurImage", Picture("Blur", content))
                .Set("listTitleImage", Picture("TitleBack", panel.transform)).Set("listTitleText", Label("Title", panel.transform))
                .Set("scroller", scroller).Set("itemPrefab", Page()).Set("scrollPageDots", dots);
            // titlesData is read back as a non-generic IList because its elements are the
            // non-public nested ScrollTitleData, which this code cannot name. Instances are made
            // by reflection and added to it.
            var titles = (IList)pages.Get("titlesData");
            // NonPublic alone finds the type only while it stays non-public; if the lookup returns
            // null, CreateInstance below throws.
            var titleType = typeof(GroupPlayersPanel).GetNestedType("ScrollTitleData", System.Reflection.BindingFlags.NonPublic);
            // Two titles: the currency group in yellow and the ads group in cyan, both with black
            // text.
            foreach (var (group, term) in new[] { (EPlayerGroupType.ForCurrency, "Shop/ForGems"), (EPlayerGroupType.ForAds, "Shop/ForAds") })
            {
                var title = System.Activator.CreateInstance(titleType).Set("PlayerGroupType", group).Set("titleStr", term)
                    .Set("color", group == EPlayerGroupType.ForCurrency ? new Color(1, 0.9f, 0.2f) : new Color(0.2f, 0.9f, 1)).Set("textColor", Color.black);
                titles.Add(title);
            }

            var unlock = Press("Unlock", content, shop, "OnBtnUnlockClick");
            var pulse = unlock.gameObject.Add<DOTweenAnimation>();
            pulse.animationType = DOTweenAnimationType.Scale;
            pulse.target = unlock.transform;
            pulse.endValueV3 = Vector3.one * 1.1f;
            pulse.duration = 0.5f;
            // -1 loops with Yoyo scale the button up to 1.1 over 0.5 s and back again endlessly.
            // With autoPlay off it stays still until started, and the screen gets it as
            // unlockRandomButtonTween.
            pulse.loops = -1;
            pulse.loopType = LoopType.Yoyo;
            pulse.autoPlay = false;
            var gift = Press("Gift", content, shop, "OnBtnGiftClick");
            gift.gameObject.At(300, -700);
            var gems = Label("Gems", content);
            gems.gameObject.At(-400, 850);
            // FlyingGems needs the gift button and gems label made above, so they must exist
            // before this chain runs.
            shop.Set("smallBackTransform", Ui("SmallBack", content).GetComponent<RectTransform>())
                .Set("currentBottleRoot", Ui("CurrentBottle", content).transform)
                .Set("unlockRandomButton", unlock).Set("unlockRandomButtonDisable", Ui("UnlockDisabled", unlock.transform))
                .Set("unlockRandomButtonTween", pulse)
                .Set("giftAdsButton", gift).Set("giftAdsButtonDisable", Ui("GiftDisabled", gift.transform))
                .Set("diamondsValueText", gems).Set("_groupPlayersPanel", pages).Set("_playersSettings", players)
                .Set("flyingGems", FlyingGems(content, gift.transform, gems.transform))
                .Set("unlockText", Label("Price", unlock.transform)).Set("ad_value_text", Label("AdValue", gift.transform));
            // Reads the label back from the CurrencyAnimating stored just above, so the screen and
            // the effect share one Text. This line must come after flyingGems is set.
            shop.Set("flying_gems_text", ((CurrencyAnimating)shop.Get("flyingGems")).Get("flyingGemsLabel"));
            Press("Exit", content, shop, "OnBtnExitClick");
            return shop.gameObject;
        }

        /// <summary>One page of nine tiles (a scroller cell).</summary>
        static GroupPlayersView Page()
        {
            // The page and the tile template are both made on holder, so the tile is not part of
            // the page.
            var page = Ui("Page", holder);
            page.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 1200);
            var tile = Ui("Tile", holder);
            var item = tile.Add<VitrinePlayerItemView>().Set("bgImage", Picture("Back", tile.transform))
                .Set("borderImage", Picture("Frame", tile.transform)).Set("instaIconImage", Picture("Social", tile.transform))
                .Set("vipIconImage", Picture("Vip", tile.transform)).Set("modelRoot", Ui("Model", tile.transform).transform)
                .Set("_playersSettings", players);
            var ads = Ui("AdsCount", tile.transform);
            // The ads counter starts hidden.
            ads.SetActive(false);
            item.Set("adsCountRoot", ads).Set("adsCountText", Label("Count", ads.transform));
            // One tile template fills both item prefab fields, the normal one and the Emp one.
            return page.Add<GroupPlayersView>().Set("bottlesRoot", Ui("Tiles", page.transform).transform)
                .Set("bottlesVipRoot", Ui("VipTiles", page.transform).transform)
                .Set("bottleItemViewPrefab", item).Set("bottleItemViewEmpPrefab", item);
        }

        /// <summary>
        /// The label starts hidden. Its tween moves it 100 units up over 1 s, and with autoPlay and
        /// autoKill off it stays alive to be replayed for each flight.
        /// </summary>
        static CurrencyAnimating FlyingGems(Transform content, Transform from, Transform to)
        {
            var go = Ui("FlyingGems", content);
            var label = Label("FlyingLabel", go.transform);
            label.gameObject.SetActive(false);
            var fade = label.gameObject.Add<DOTweenAnimation>();
            fade.animationType = DOTweenAnimationType.LocalMove;
            fade.target = label.transform;
            fade.endValueV3 = new Vector3(0, 100, 0);
            fade.duration = 1f;
            fade.autoPlay = false;
            fade.autoKill = false;
            return go.Add<CurrencyAnimating>().Set("thisTransform", go.GetComponent<RectTransform>())
                .Set("coinsParticles", Ui("Coins", go.transform).Add<ParticleSystem>()).Set("particleSpeed", 8f)
                .Set("flyingGemsLabel", label).Set("targetFrom", from.GetComponent<RectTransform>()).Set("targetTo", to.GetComponent<RectTransform>());
        }
    }
}

// Stand-in for the publisher's cross-promotion SDK (CrossPromo.Unity): no campaign can be had,
// so Show answers "shown" with null and nothing is ever displayed.
using System;
using CrossPromo.Unity.Models;
using UnityEngine;

namespace CrossPromo.Unity
{
    public class CrossPromotion
    {
        public static CrossPromotion Instance { get; } = new CrossPromotion();

        public CrossPromotionCallback Callback { get; } = new CrossPromotionCallback();

        public void Init(string gameId, object config)
        {
        }

        public void Show()
        {
            Callback.RaiseShown(null);
        }

        public void Hide()
        {
        }

        public bool IsActive()
        {
            return false;
        }
    }

    public class CrossPromotionCallback
    {
        // Only shown is ever raised: with no campaign nothing downloads, is clicked or fails.
#pragma warning disable CS0067
        public event Action<AssetModel> downloadFinish;
        public event Action<AssetModel> click;
        public event Action<AssetModel> shown;
        public event Action<string> error;
#pragma warning restore CS0067

        internal void RaiseShown(AssetModel model)
        {
            if (shown != null)
            {
                shown(model);
            }
        }
    }
}

namespace CrossPromo.Unity.Models
{
    public class GameModel
    {
        public string name;
    }

    public class AssetModel
    {
        public GameModel game = new GameModel();
        public string format;

        public string Format()
        {
            return format;
        }
    }
}

namespace CrossPromo.Unity.Game
{
    /// <summary>
    /// A bundle that IAPManager lists in the shop.
    /// </summary>
    [Serializable]
    public class IAPsBundle
    {
        public string bundleId;
        public bool isPopular;
        public bool isBestOffer;
        public bool isAdsFree;
        public Sprite image;
        public int nbCoins;
        public float dollarPrice;
    }
}

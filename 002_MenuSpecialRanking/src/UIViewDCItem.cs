/*
 * Displays one drop-chance product and passes purchase clicks on to listeners. SetupItem must run
 * first: it stores the product that the other methods read and fills the labels. For
 * period-limited groups it also starts a repeating timer that rewrites the sale title with the
 * time left. UpdateItem applies the purchase checks: remaining count, monthly spending cap and
 * overall availability. When the period ends, the timer shows the finished text, covers the item
 * and stops itself.
 */
using System;

using Gallerex.GALLANO;

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ドロップチャンス商品の情報表示、購入処理.
/// </summary>
public class UIViewDCItem : MonoBehaviour
{
    [Serializable]
    public class ProductCallback : UnityEvent<Product> { }

    [SerializeField]
    private UILabel labelTitle;
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UILabel labelAmount;
    [SerializeField]
    private UILabel labelPrice;
    [SerializeField]
    private UILabel labelPurchaseLimit;
    [SerializeField]
    private UILabel labelSaleTitle;
    [SerializeField]
    private UICompositeToggle toggleSale;
    [SerializeField]
    private UICompositeToggle toggleLimit;
    [SerializeField]
    private GameObject goDisableCover;

    private Product product;

    public ProductCallback onClickPurchase = new ProductCallback();

    /// <summary>
    /// 商品情報で項目の情報をセットアップ.
    /// </summary>
    /// <param name="product">Product.</param>
    public void SetupItem(Product product)
    {
        MessageData messageData = SingletonMonoBehaviour<MessageData>.Instance;

        this.product = product;//Set Product

        labelTitle.text = messageData.Get("menu", "item_drop");
        // The shown amount includes the free bonus, so Amount 100 and Free 20 displays 120.
        labelAmount.text = string.Format(messageData.Get("menu", "iv_item_num"), product.Amount + product.Free);
        labelPrice.text = string.Format(messageData.Get("menu", "money_unit"), product.Price);
        // The detail line appears only when there is a free bonus; Free of 0 leaves it empty.
        labelDescription.text = (0L < product.Free) ? string.Format(messageData.Get("menu", "dc_detail"), product.Amount, product.Free) : string.Empty;

        // Stopping any earlier timer means a repeated SetupItem call cannot leave a previous
        // product's countdown running.
        if (IsInvoking())
        {
            CancelInvoke();//Clear Timer
        }
        // With a null Group the sale title keeps whatever text it already had.
        if (product.Group != null)//Possible for group to be null
        {
            switch (product.Group.TypeCode)
            {
                case GROUP_TYPE.FIRST:
                    labelSaleTitle.text = messageData.Get("menu", "dc_sale_first");
                    break;
                case GROUP_TYPE.PERIOD:
                    // The first call runs at once so the time left shows right away, then it
                    // repeats every 5 seconds.
                    InvokeRepeating("UpdateTimer", 0.0f, 5.0f);
                    break;
                default:
                    labelSaleTitle.text = string.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// 購入制限系のチェックで、表示、ボタンの状態を更新する.
    /// </summary>
    /// <param name="monthlyLimit">Monthly limit.</param>
    public void UpdateItem(int monthlyLimit)
    {
        // Sale styling is on only when a group exists and its type is not NONE.
        toggleSale.booleanValue = (product.Group != null) && (product.Group.TypeCode != GROUP_TYPE.NONE);

        int purchasableCount = SCAPI_CurrencyHistoryCheck.PurchasableCount(product);
        labelPurchaseLimit.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_sale_rest"), purchasableCount);
        toggleLimit.booleanValue = (0 < purchasableCount);

        // A limit of 0 or less means no cap; otherwise, with limit 10000, spent 9500 and price
        // 600, 10100 exceeds 10000 and the item is covered.
        bool locked = (0 < monthlyLimit) && (monthlyLimit < (Bank.ReadMonthlyPurchase() + product.Price));
        goDisableCover.SetActive(locked);

        bool avalable = SCAPI_CurrencyHistoryCheck.IsAvailableProduct(product, false);
        // Products that are not available hide the whole item.
        gameObject.SetActive(avalable);
    }

    /// <summary>
    /// 購入イベント.
    /// </summary>
    public void OnClick_Purchase()
    {
        onClickPurchase.Invoke(product);
    }

    /// <summary>
    /// タイマー表示.
    /// 時間があれば日、時間、分単位.
    /// </summary>
    private void UpdateTimer()
    {
        // Unity's overloaded bool test catches a destroyed object or label, and a null product
        // means SetupItem has not run.
        if (!gameObject || !labelSaleTitle || (product == null))
        {
            return;
        }

        MessageData messageData = SingletonMonoBehaviour<MessageData>.Instance;

        // Group is not null here because the timer is started only inside SetupItem's null-checked
        // branch.
        TimeSpan span = (product.Group.EndTime - DateTime.Now);
        // The largest nonzero unit wins: 2 days 5 hours shows 2 days, and 0 days 3 hours shows 3
        // hours.
        if (0 < span.Days)
        {
            labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_days"), span.Days);
        }
        else if (0 < span.Hours)
        {
            labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_hours"), span.Hours);
        }
        else if (0 < span.TotalSeconds)
        {
            // Under an hour, minutes are shown as at least 1, so 30 seconds left reads as 1 minute
            // rather than 0.
            labelSaleTitle.text = string.Format(messageData.Get("menu", "dc_sale_minutes"), Mathf.Max(1, span.Minutes));
        }
        else
        { // Time is up...
            labelSaleTitle.text = messageData.Get("menu", "dc_sale_finish");
            if (goDisableCover)
            {
                goDisableCover.SetActive(true);
            }
            if (IsInvoking())
            { // Stop timer.
                CancelInvoke();
            }
        }
    }
}

/*
 * One purchasable entry in the spanner store, identified by a class tid and a spanner tid in the
 * spanner table. Class 0 entries are GOLD entries shown with a dollar price, and entry 0 of that
 * class is a free offer. Class 1 entries are SILVER bought with GOLD. OnBuyItem picks a message
 * box by class and balance. The message box is given the method name to call, BuyGold or
 * BuySilver, and those methods do the actual purchase.
 */
using UnityEngine;

public class UISpannerListItem : MonoBehaviour
{
    public UILabel      m_rQuantity;
    public UILabel      m_rPrice;
    public GameObject   m_rIcon;
    public int          m_iClassTid   = -1;
    public int          m_iSpannerTid = -1;

	void Start()
    {
        // Only the class 0, spanner 0 entry shows "Free"; every other entry shows its table
        // quantity.
        m_rQuantity.text = (m_iClassTid == 0 && m_iSpannerTid == 0) ? "Free" : "x " + Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_iQuantity.ToString("N0");
        
        switch(m_iClassTid)
        {
           case 0:
               m_rPrice.text = (m_iSpannerTid == 0) ? "Free" : "$ " + Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_fPrice.ToString();
               // Class 0 entries hide the icon.
               m_rIcon.SetActive(false);
               break;

           case 1:
               m_rPrice.text = Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_fPrice.ToString("N0");
               break;
        }
	}

    public void OnBuyItem()
    {
        switch(m_iClassTid)
        {
            case 0:
                if(m_iSpannerTid == 0)
                {
                    Singleton<AdSystem>.Ref.ShowOffers();
                }
                else
                {
                    Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[17][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject, "BuyGold", true);
                }
                break;

            case 1:
                // The price is truncated to an int before comparing, so a price of 199.9 needs
                // only 199 GOLD.
                if(Singleton<GameData>.Ref.GetGVar("GOLD").IVal >= (int)Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_fPrice)
                {
                    Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[16][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject, "BuySilver", true);
                }
                else
                {
                    // Without enough GOLD, the message box is shown with no target or callback.
                    Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[18][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null, string.Empty, false);
                }
                break;
        }
    }

    /// <summary>
    /// Computes the resulting totals and hands them to the shop's SetSpanner, which saves them;
    /// e.g. 500 GOLD, price 200, 300 SILVER and quantity 1000 give 300 and 1300.
    /// </summary>
    public void BuySilver()
    {
        object[] rParams = new object[2];

        rParams[0] = Singleton<GameData>.Ref.GetGVar("GOLD").IVal - (int)Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_fPrice;
        rParams[1] = Singleton<GameData>.Ref.GetGVar("SILVER").IVal + Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_iQuantity;

        Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage("SetSpanner", rParams, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Shows a message bar, then requests the product id from the billing system; the balance is
    /// not changed here.
    /// </summary>
    public void BuyGold()
    {
        Singleton<PlayerData>.Ref.Lobby.MessageBar(Singleton<TableSystem>.Ref.MessageTable[0][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage);
        Singleton<BillingSystem>.Ref.RequestProduct(Singleton<TableSystem>.Ref.SpannerTable[m_iClassTid][m_iSpannerTid].m_strProductId);
    }
}

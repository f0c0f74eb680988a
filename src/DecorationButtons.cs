/*
 * Sets which action controls show for one decoration entry: apply when owned but not applied, buy
 * when neither owned nor event-locked, unlock when not owned but event-locked, and the applied
 * label when applied. The price and cost icon come from the item's data, and the player's funds
 * decide whether buying is possible.
 */
using UnityEngine;
using UnityEngine.UI;

using ZalviMex.NetworkData;

/// <summary>
/// 裝飾部分操作按鈕
/// </summary>
public class DecorationButtons : MonoBehaviour
{
    public Button ButtonApply;
    public Button ButtonBuy;
    public EnumIcon CostKindIcon;
    public Text TextBuy;
    public TextColor TextColorBuy;
    public Button ButtonUnlock;
    public Text TextApplied;

    /// <summary>
    /// 更新內容
    /// </summary>
    /// <param name="inItem"></param>
    public void Refresh(UGui.DecorationItem inItem)
    {
        if (inItem == null || inItem.Data == null)
            return;

        // 配戴
        UGui.UIHelper.SetActive(ButtonApply, inItem.IsOwn && !inItem.IsApplied);

        // 購買 (如果尚未擁有且沒有被鎖定 -> 顯示購買)
        UGui.UIHelper.SetActive(ButtonBuy, !inItem.IsOwn && !inItem.IsEventLocked);
        UGui.UIHelper.SetEnum(CostKindIcon, (int)inItem.Data.PriceType);
        UGui.UIHelper.SetText(TextBuy, string.Format("{0:N0}", inItem.Data.Price));

        // 判斷價格是否足夠
        bool isEnough = ManagerSave.Player.IsOwnerKindEnough(ManagerInfo.CostKindToOwnerKind(inItem.Data.PriceType), 0, inItem.Data.Price);
        // When funds are short the buy button stays visible; only its interactability and forced
        // text color change.
        UGui.UIHelper.SetInteractable(ButtonBuy, isEnough);
        TextColorBuy.UseForceColor = !isEnough; // 錢錢不足就變顏色提醒玩家

        // 解鎖
        UGui.UIHelper.SetActive(ButtonUnlock, !inItem.IsOwn && inItem.IsEventLocked);

        // 正在配戴中
        UGui.UIHelper.SetActive(TextApplied, inItem.IsApplied);
    }
}

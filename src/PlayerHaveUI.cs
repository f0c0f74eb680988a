/*
 * Shows how much of one resource the player owns. The resource can be a coin, crystal,
 * creative-point, biscuit or friend-coin balance, a character's fragment count, or a ticket count.
 * Callers build an OwnerKindParam, either from a kind and id or from a cost kind, and pass it to
 * Refresh. Refresh reads the amount from ManagerSave.Player, or through TicketUI for tickets, and
 * loads fragment or ticket art through ManagerData and ManagerBundle. It writes the amount into
 * the shared text field. Show switches the common widget group on or off, and Refresh calls it
 * before each kind-specific branch.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using Obrivel;
using UGui;

public class PlayerHaveUI : MonoBehaviour
{
    public EnumIcon OwnerKindIcon;
    public Image ImageIcon;
    public Text TextPlayerHave;
    public Text LabelPlayerHave;
    public Image ImageBg;

    public GameObject FragmentRoot;
    public EnumIcon IconFragment;
    public Image ImageFragment;

    //------------------------------------------------
    public class OwnerKindParam
    {
        /// <summary>
        /// Selects which amount Refresh shows; Id is only read for CharacterFragment, where it is a
        /// character id, and for Ticket, where it is a ticket id.
        /// </summary>
        public E_OwnerKind Kind;
        public int Id;

        /// <summary>
        /// The default kind is None, which falls into Refresh's default branch and ends hidden.
        /// </summary>
        public OwnerKindParam()
        {
            Kind = E_OwnerKind.None;
            Id = 0;
        }

        public OwnerKindParam(E_OwnerKind inKind, int inId)
        {
            Kind = inKind;
            Id = inId;
        }

        /// <summary>
        /// Maps a cost kind to an owner kind with Id 0; Crystal and FriendCoin map one to one and
        /// every other cost kind falls back to Coin.
        /// </summary>
        public OwnerKindParam(E_CostKind inKind)
        {
            Id = 0;
            switch (inKind)
            {
                case E_CostKind.Crystal: Kind = E_OwnerKind.Crystal; break;
                case E_CostKind.FriendCoin: Kind = E_OwnerKind.FriendCoin; break;
                default: Kind = E_OwnerKind.Coin; break;
            }
        }
    }

    //------------------------------------------------
    //Method
    public void Refresh(OwnerKindParam inParam)
    {
        // A null param hides the widgets instead of leaving old values on screen.
        if (inParam == null)
        {
            Show(false);
            return;
        }

        UIHelper.SetEnum(OwnerKindIcon, (int)inParam.Kind);
        Show(true);
        // Show(true) also turns FragmentRoot on, so it is switched off again here; only the
        // CharacterFragment branch turns it back on.
        UIHelper.SetActive(FragmentRoot, false);

        switch (inParam.Kind)
        {
            case E_OwnerKind.Coin:
                {
                    // N0 adds group separators and no decimals, e.g. 1234567 becomes 1,234,567
                    // under a culture that groups with commas.
                    UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCoin));
                }
                break;

            case E_OwnerKind.Crystal:
                {
                    UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCrystal));
                }
                break;

            case E_OwnerKind.CreativePoint:
                {
                    UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCreative));
                }
                break;

            case E_OwnerKind.Biscuit:
                {
                    // Biscuit uses a plain {0}, so unlike the other amounts it has no group
                    // separators.
                    UIHelper.SetText(TextPlayerHave, string.Format("{0}", ManagerSave.Player.PlayerBiscuit));
                }
                break;

            case E_OwnerKind.FriendCoin:
                {
                    UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.FriendCoin));
                }
                break;

            case E_OwnerKind.CharacterFragment:
                {
                    // Stays 0 when the player has no fragment entry for this character id.
                    var count = 0;
                    var part = ManagerSave.Player.CharacterFragments.Find(x => x.character_id == inParam.Id);
                    if (part != null)
                        count = part.character_count;

                    baseCharacter ch = ManagerData.GameData.GetCharacter(inParam.Id);

                    // Fragments use their own icon under FragmentRoot, so the kind icon set above
                    // is hidden.
                    UIHelper.SetActive(OwnerKindIcon, false);
                    UIHelper.SetActive(FragmentRoot, true);
                    UIHelper.SetText(TextPlayerHave, count.ToString());
                    UIHelper.SetEnum(IconFragment, (int)ch.JoinType);
                    ManagerBundle.GameBundle.GetSpriteAsync(ch.IconID, E_BundleKind.Icon_Characters, ImageFragment);
                }
                break;

            case E_OwnerKind.Ticket:
                {
                    var ticket = ManagerData.GameData.GetTicket(inParam.Id);
                    var itemCount = TicketUI.ClientTicketCount(inParam.Id);

                    // Ticket art goes into ImageIcon, which Show never toggles.
                    ManagerBundle.GameBundle.GetSpriteAsync(ticket.IconId, E_BundleKind.Icon_Tickets, ImageIcon);
                    UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", itemCount));
                }
                break;

            default:
                // Kinds without a branch here, None included, end hidden even though the kind icon
                // was set above.
                Show(false);
                break;
        }
    }

    //------------------------------------------------
    //Method
    protected void Show(bool inOnOff)
    {
        // Toggles these five widgets together; ImageIcon, IconFragment and ImageFragment are not
        // set here directly.
        UIHelper.SetActive(OwnerKindIcon, inOnOff);
        UIHelper.SetActive(TextPlayerHave, inOnOff);
        UIHelper.SetActive(LabelPlayerHave, inOnOff);
        UIHelper.SetActive(ImageBg, inOnOff);
        UIHelper.SetActive(FragmentRoot, inOnOff);
    }
}

/*
 * Models a toy buff sent by the server and derives its display state from the end time. BuffData
 * wraps an optional BuffEffect. When the effect is null the buff counts as idle and timed out.
 * Otherwise the effect's end time, compared with DateTimeHelper's current time, decides between
 * working and one of the finished states. SetData copies another BuffData field by field and
 * clears IsCollected, which is set separately once a collect has really happened.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using Util;

    /// <summary>
    /// Ver.2.2 - 小玩具的加成類型buff狀態
    /// </summary>
    public class BuffData
    {
        /// <summary>
        /// buff種類
        /// </summary>
        public int buff_kind;

        /// <summary>
        /// buff類型 (1為閒置 2為工作中 3為完成未領取 4為效力期間持續領取)
        /// </summary>
        public int buff_type;

        /// <summary>
        /// 裝置狀態資訊
        /// </summary>
        public BuffEffect buff_effect;

        public baseShopItem Info
        {
            get
            {
                // Returns the default baseShopItem when there is no effect; otherwise looks up the
                // shop item by the effect's shopitem_id in ManagerData.GameData.
                return buff_effect == null ? default(baseShopItem) : ManagerData.GameData.GetShopItem(buff_effect.shopitem_id);
            }
        }

        public E_BuffKind Kind
        {
            get
            {
                return (E_BuffKind)buff_kind;
            }
        }

        /// <summary>
        /// Three cases, checked in order: no effect gives Idle, and an effect still running gives
        /// Working. A finished effect gives the status with value 0 when buff_type is 4, and value
        /// 2 otherwise.
        /// </summary>
        public E_ToyStatus ToyStatus
        {
            get
            {
                if (buff_effect == null)
                {
                    return E_ToyStatus.Idle;
                }
                else if (!IsTimeOut)
                {
                    return E_ToyStatus.Working;
                }
                else
                {
                    return (E_ToyStatus)(buff_type == 4 ? 0 : 2);
                }
            }
        }

        public void SetData(BuffData inBuff)
        {
            this.buff_kind = inBuff.buff_kind;
            this.buff_type = inBuff.buff_type;
            if (inBuff.buff_effect == null)
            {
                this.buff_effect = null;
            }
            else
            {
                // Builds a fresh BuffEffect rather than sharing inBuff's, so later changes to the
                // source effect do not reach this buff.
                this.buff_effect = new BuffEffect()
                {
                    time = inBuff.buff_effect.time,
                    value = inBuff.buff_effect.value,
                    shopitem_id = inBuff.buff_effect.shopitem_id,
                    toyplace = inBuff.buff_effect.toyplace,
                };
            }

            // Any new data resets the collected mark, so a buff refreshed from the server can be
            // collected again.
            IsCollected = false;
        }

        /// <summary>
        /// A missing effect counts as timed out, which is why ToyStatus tests for null before
        /// reading this.
        /// </summary>
        public bool IsTimeOut
        {
            get
            {
                if (buff_effect == null)
                {
                    return true;
                }
                return buff_effect.IsTimeOut;
            }
        }

        /// <summary>
        /// 是否領取過時
        ///
        /// 注意：因為遊戲時間比起領取回應時間快了約500-1000ms
        /// 所以使用此欄位紀錄玩家真正領取的玩具
        /// </summary>
        public bool IsCollected
        {
            get;
            set;
        }

        public bool IsCollectable
        {
            get
            {
                // True for every kind except Income.
                return (buff_kind != ((int)E_BuffKind.Income));
            }
        }
    }

    /// <summary>
    /// Holds the effect's end time as a string that DateTimeHelper.MsToDateTime converts on each
    /// read. Every time property compares it against DateTimeHelper.DateTimeNow at the moment of
    /// access, so values change between reads.
    /// </summary>
    public class BuffEffect
    {
        public string time; //"2014-05-07 01:57:17"
        public int value; //buff created收穫物變化幅度
        public int shopitem_id; //商店物品ID
        public int toyplace; //玩具裝設位置

        public baseShopItem GetInfo()
        {
            return ManagerData.GameData.GetShopItem(shopitem_id);
        }

        public DateTime EndTime
        {
            get
            {
                return DateTimeHelper.MsToDateTime(time);
            }
        }

        public int LeftSeconds
        {
            get
            {
                // The int cast truncates toward zero, and the result goes negative once the end
                // time has passed. Example: 90.7 seconds left gives 90.
                TimeSpan diff = EndTime - DateTimeHelper.DateTimeNow;
                return (int)diff.TotalSeconds;
            }
        }

        public string LeftTimeString
        {
            get
            {
                return DateTimeHelper.SecondsToTimeString(LeftSeconds);
            }
        }

        public bool IsTimeOut
        {
            get
            {
                // Becomes true at the exact end instant, since the comparison is >=.
                return DateTimeHelper.DateTimeNow >= EndTime;
            }
        }
    }





    /// <summary>
    /// Ver.2.2
    ///
    /// 領取玩具努力值
    /// 
    /// </summary>
    public class RequestBuffReward
    {
        /// <summary>
        /// 欲執行動作：
        ///
        /// flag = 0 => 加成領取(掛機業績)
        /// flag = 1 => 單次獎勵( + or - 角色好感度)
        /// </summary>
        public int flag;

        /// <summary>
        /// 動作領取：
        ///
        /// action = 300 => 陪玩業績
        /// action = 400 => 好感度
        /// action = 500 => 警衛
        /// action = 600 => 裝潢
        /// </summary>
        public int action;

        /// <summary>
        /// flag = 1時使用：角色ID
        /// </summary>
        public int character_id;

        /// <summary>
        /// flag = 0時使用：領取類別
        /// </summary>
        public int buff_type;
    }

    public class ResponseBuffReward
    {
        public int flag;
        public int action;
        public int crystal;
        public RewardData reward;

        //單次領取獎勵時回應
        public int character_id;
        public int character_friendship;

        //領取加成類時回應
        public int buff_kind;
        public int buff_type;
    }
}

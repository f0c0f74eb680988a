namespace Util
{
    /// <summary>
    /// 更新訊息
    /// </summary>
    public class RenewData
    {
        /// <summary>
        /// 欲更新的數字
        /// </summary>
        public int UpdateNumber;
        /// <summary>
        /// 通知位置顯示提示
        /// </summary>
        public bool OnOff;
        /// <summary>
        /// 顯示的文字
        /// </summary>
        public string TextString = string.Empty;

        /// <summary>
        /// Example output: "RenewData:T:Gold,N:5,B:True".
        /// </summary>
        public override string ToString()
        {
            return "RenewData:" 
                + "T:" + TextString
                + ",N:" + UpdateNumber
                + ",B:" + OnOff;
        }
    }
}

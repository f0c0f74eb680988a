/*
 * Training reply: the updated character data, the raw action int that Action casts to
 * ETrainingAction, and destroy data.
 */
namespace ZalviMex.NetworkData
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 特訓結果：action 為提升的項目
    /// </summary>
    [Serializable]
    public class ResponseTrainingCharacter
    {
        public CharacterData character;
        public int action;
        public List<DestroyData> destroy;

        public ETrainingAction Action
        {
            get { return (ETrainingAction)action; }
        }
    }
}

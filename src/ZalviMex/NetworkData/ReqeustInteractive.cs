/*
 * Interaction request body: the action, the character and a score.
 */
namespace ZalviMex.NetworkData
{
    using System;

    [Serializable]
    public class ReqeustInteractive
    {
        public int action; // EInteractiveAction
        public int character_id;
        public int score;
    }
}

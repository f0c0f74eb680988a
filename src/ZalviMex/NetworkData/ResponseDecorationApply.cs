namespace ZalviMex.NetworkData
{
    using System.Collections.Generic;

    /// <summary>
    /// request
    /// </summary>
    public class RequestDecorationApply
    {
        public int id; // the decoration that you apply  

    }

    /// <summary>
    /// response
    /// </summary>
    public class ResponseDecorationApply
    {
        public List<int> applydecorations; //key值，剛剛有穿上去的意思  

    }

    public class ResponseCosplayApply
    {
        public List<int> cosplayList;
    }
}

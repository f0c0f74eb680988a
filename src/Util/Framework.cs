/*
 * Abstract MonoBehaviour base that FrameworkManager creates, stores and looks up by exact type.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace Util
{
    public abstract class Framework : UnityEngine.MonoBehaviour
    {
        protected Framework()
        {
            
        }
    }
}

using UnityEngine;

namespace UGui
{
    /// <summary>
    /// 按钮反馈参数
    /// </summary>
    [System.Serializable]
    public class ClickFeedbackParam
    {
        /// <summary>
        /// 按下缩放
        /// </summary>
        public Vector3 DownScale = new Vector3(0.9f, 0.9f, 1.0f);
        /// <summary>
        /// 还原
        /// </summary>
        public Vector3 UpScale = new Vector3(1.0f, 1.0f, 1.0f);
        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration = 0.3f;
        /// <summary>
        /// 插值类型
        /// </summary>
        public DG.Tweening.Ease EaseType = DG.Tweening.Ease.OutElastic;
    }

    /// <summary>
    /// ui反馈全局配置
    /// </summary>
    [System.Serializable]
    public class ClickFeedbackSetting : ScriptableObject
    {
        [SerializeField]
        public ClickFeedbackParam Param = new ClickFeedbackParam();
        private static ClickFeedbackSetting _instance;
        public static ClickFeedbackSetting Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = Resources.Load("ClickFeedbackSetting") as ClickFeedbackSetting;
                    if (null != _instance)
                    {
                        return _instance;
                    }
                    _instance = CreateInstance<ClickFeedbackSetting>();
                }
                return _instance;
            }
        }

        public void DirtyEditor()
        {
#if !UNITY_EDITOR
            return;
#elif UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(this);
#endif
        }
    }
}

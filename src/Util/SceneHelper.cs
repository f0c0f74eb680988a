/*
 * Static checks against the name of Unity's active scene.
 */
using UnityEngine.SceneManagement;

namespace Util
{
    public class SceneHelper
    {
        /// <summary>
        /// 檢查目前場景
        /// </summary>
        /// <param name="inSceneName"></param>
        /// <returns></returns>
        public static bool CheckScene(string inSceneName)
        {
            // Exact, case-sensitive comparison.
            return SceneManager.GetActiveScene().name.Equals(inSceneName);
        }

        /// <summary>
        /// 檢查目前場景
        /// </summary>
        /// <param name="inScene"></param>
        /// <returns></returns>
        public static bool CheckScene(E_Scene inScene)
        {
            // Without ManagerMain.GameMain there is no scene-name table, so the check answers
            // false.
            if (ManagerMain.GameMain == null)
            {
                return false;
            }
            // The enum's integer value indexes GameMain.SceneName, so the enum order has to match
            // that array.
            return SceneManager.GetActiveScene().name.Equals(ManagerMain.GameMain.SceneName[(int)inScene]);
        }

        /// <summary>
        /// 檢查目前場景
        /// </summary>
        /// <param name="inSceneName"></param>
        /// <returns></returns>
        public static bool CheckSceneContains(string inSceneName)
        {
            // Substring match: Battle matches Battle_01.
            return SceneManager.GetActiveScene().name.Contains(inSceneName);
        }

        /// <summary>
        /// 取得當前活動場景
        /// </summary>
        /// <returns></returns>
        public static string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }
    }
}

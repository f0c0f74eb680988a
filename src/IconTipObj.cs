/*
 * Shows a short-lived icon: Play sets the child sprite, starts the child tween forward and
 * schedules the object's destruction after lifeTime seconds, 1.6 by default.
 */
using UnityEngine;

public class IconTipObj : MonoBehaviour
{
    UISprite mSprite;
    UIPlayTween mTween;

    [SerializeField] float lifeTime = 1.6f;

    void Awake()
    {
        mSprite = GetComponentInChildren<UISprite>();
        mTween = GetComponentInChildren<UIPlayTween>();
    }

    public void Play(string _spriteName)
    {
        Invoke("Kill", lifeTime);

        mSprite.spriteName = _spriteName;
        mTween.Play(true);
    }

    void Kill()
    {
        Destroy(this.gameObject);
    }
}

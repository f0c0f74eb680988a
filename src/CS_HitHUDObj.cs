/*
 * Pooled floating combat number. Play sets its text, colour and position and restarts the child
 * tweens found in Awake. After LifeTime seconds, Kill returns the object to the object pool.
 */
using UnityEngine;

public class CS_HitHUDObj : MonoBehaviour
{
    [SerializeField] float LifeTime = 1.8f;

    public Color HealColor;
    public Color DamageColor;
    public Color CriticalColor;
    public Color MissColor;

    UIWidget _widget;
    UITweener[] _tweens = new UITweener[0];

    [SerializeField] UILabel _label;

    public static string MissString = "MISS";
    public static string OopsString = "OOPS";

    void Awake()
    {
        _tweens = GetComponentsInChildren<UITweener>();
        _widget = GetComponent<UIWidget>();
    }

	void Start() 
	{
        foreach (UITweener _tween in _tweens)
        {
            _tween.ResetToBeginning();
        }
	}
	
    public void Play(int _damage, Vector3 _v3, bool _isInit = false, bool _isCritical = false, bool bHeal = false)
	{
        _widget.alpha = _isInit ? 0 : 1;
		// A zero vector keeps the current position. Otherwise x and y are used and z is forced to
		// 1 (0 in the overload below).
		if (_v3 != Vector3.zero) transform.position = new Vector3(_v3.x, _v3.y, 1f);
        // Colour priority is heal, then miss (damage 0), then critical, then plain damage.
        _label.color = bHeal ? HealColor : _damage == 0 ? MissColor : _isCritical ? CriticalColor : DamageColor;
        // A damage of -35 shows "35". Zero shows "0" for a heal and MissString otherwise.
        _label.text = _damage != 0 ? Mathf.Abs(_damage).ToString() : bHeal ? "0" : MissString;

        foreach (UITweener _tween in _tweens)
        {
            _tween.ResetToBeginning();
            _tween.PlayForward();
        }

        // Invoke finds Kill by name, so renaming that method stops the return to the pool.
        Invoke("Kill", LifeTime);
	}
    public void Play(Vector3 _v3, bool _isInit = false)
    {
        _widget.alpha = _isInit ? 0 : 1;
        if (_v3 != Vector3.zero) transform.position = new Vector3(_v3.x, _v3.y, 0f);

        foreach (UITweener _tween in _tweens)
        {
            _tween.ResetToBeginning();
            _tween.PlayForward();
        }

        Invoke("Kill", LifeTime);
    }

    void Kill()
    {
        ObjectPoolManager.DestroyPooled(gameObject);
    }
}

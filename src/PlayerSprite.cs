/*
 * Places this object at the midpoint of two players, stretches it by their XY distance and turns
 * it along the line between them. Init(GameObject, GameObject) supplies the two players, and
 * Update does nothing until both are set.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Complementary;
using Random = UnityEngine.Random;

namespace TelmeLor
{
public class PlayerSprite : MonoBehaviourBase
{
    public float minXScale = 2;
    public float maxXScale = 10;
    public float minYScale = 1;
    public float maxYScale = 2;

    private GameObject _birdPlayer;
    private GameObject _fishPlayer;
    private Vector2 _birdXY;
    private Vector2 _fishXY;
    private float _dist;
    private float _angle;
    private Vector2 _direction;
    private Vector2 _normalizedDirection;
    private Vector3 newScale;

    public override void InitOnce()
    {
        if (!isInitOnceDone)
        {
            
        }

        base.InitOnce();
    }
	
	public override void Init()
	{
        newScale = new Vector3();
        base.Init();
	}

    /// <summary>
    /// Calls base.Init directly, not the override above, so newScale is left as it was.
    /// </summary>
    public void Init(GameObject birdPlayer, GameObject fishPlayer)
    {
        _birdPlayer = birdPlayer;
        _fishPlayer = fishPlayer;

        base.Init();
    }
	
	public override void Cleanup()
	{
		base.Cleanup();
	}

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected virtual void Update()
	{
        if (_birdPlayer != null && _fishPlayer != null)
        {
            _birdXY.Set(_birdPlayer.transform.position.x, _birdPlayer.transform.position.y);
            _fishXY.Set(_fishPlayer.transform.position.x, _fishPlayer.transform.position.y);

            _dist = Vector2.Distance(_birdXY, _fishXY);
            _direction = (_birdXY - _fishXY).normalized;
            _angle = Mathf.Atan2(_direction.y, _direction.x);
            // Rotates only when the bird is to the right of the fish and more than 2 units away;
            // otherwise it stays level. Bird at (4,3) and fish at (0,0) give dist 5 and about
            // 36.9°.
            if (_direction.x > 0 && _dist > 2f)
            {
                transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * _angle);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, 0);
            }

            transform.position = (_birdPlayer.transform.position + _fishPlayer.transform.position) / 2.0f;

            // Clamped separately per axis. A distance of 5 gives x 5 and y 2, while z keeps its
            // current scale.
            newScale.x = Mathf.Clamp(_dist, minXScale, maxXScale);
            newScale.y = Mathf.Clamp(_dist, minYScale, maxYScale);
            newScale.z = transform.localScale.z;

            transform.localScale = newScale;
        }
	}
}
}

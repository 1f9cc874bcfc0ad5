/*
 * Spawns a missile from a prefab at a fixed position and schedules two DOTween delays: at 2
 * seconds it calls Logic.Instance.MissileEnd, and at 2.5 seconds it hides and destroys the
 * missile. One shared instance is created on first request.
 */
using UnityEngine;
using DG.Tweening;

//PVP用的导弹类
public class BoomBullet
{
    //移动速度
    float speed = 1.5f;
    //导弹出现时间
    float missileDelay = 2.5f;

    public BoomBullet()
    {

    }

    //单例
    static BoomBullet _instance = null;
    /// <summary>
    /// Creates the instance on the first call and returns that same one afterwards.
    /// </summary>
    public static BoomBullet GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BoomBullet();
        }
        return _instance;
    }

    public void AddBoom()
    {
        GameObject feidan = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/feidan/feidan"));
        //设置飞弹的位置
        feidan.transform.position = new Vector3(-6.06f, 0.4f, 5.8f);
        //飞弹出现
        feidan.SetActive(true);

        //提前减血

        DOTween.Sequence().SetDelay(missileDelay - 0.5f).OnComplete(delegate ()
        {
            //玩家扣血UI变化
            Logic.Instance.MissileEnd();
        });


        //飞弹飞行动画结束以后隐藏飞弹
        DOTween.Sequence().SetDelay(missileDelay).OnComplete(delegate ()
        {
            //关闭飞弹
            feidan.SetActive(false);
            //销毁
            GameObject.Destroy(feidan);
        });
    }

    /// <summary>
    /// Gives the direction from a to b in degrees from the y axis, using x and y only; fixed
    /// answers cover the zero vector and three axis directions.
    /// </summary>
    float GetAngle(Vector3 a, Vector3 b)
    {
        b.x -= a.x;
        b.y -= a.y;
        float angleOffset = 0;
        if (b.x == 0 && b.y == 0)
        {
            return 0;
        }
        if (b.x > 0 && b.y > 0)
        {
            angleOffset = 0;
        }
        else if (b.x > 0 && b.y == 0)
        {
            return 90;
        }
        else if (b.x > 0 && b.y < 0)
        {
            angleOffset = 180;
        }
        else if (b.x == 0 && b.y < 0)
        {
            return 180;
        }
        else if (b.x < 0 && b.y < 0)
        {
            angleOffset = -180;
        }
        else if (b.x < 0 && b.y == 0)
        {
            return -90;
        }
        else if (b.x < 0 && b.y > 0)
        {
            angleOffset = 0;
        }

        angleOffset = 0;
        // With angleOffset zeroed just above, this is the plain arctangent: (1,1) gives 45 and
        // (1,-1) gives -45.
        float angle = Mathf.Atan(b.x / b.y) * 180 / Mathf.PI + angleOffset;
        return angle;
    }

}

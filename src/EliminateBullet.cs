/*
 * Flies a bullet to a point near a target and then reports the hit. Init places it under a parent
 * and starts the flight at once; StartMove turns it toward the target, tweens it at constant speed
 * to a slightly offset aim point, then calls Attacked on the stage or PVP monster with the
 * bullet's local position.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

//PVE玩家行星炮类
public class EliminateBullet : MonoBehaviour
{

    private Vector3 targetPos;
    private int damage;

    //移动速度
    float speed = 1.5f;
    //发炮次数
    static int shootTimes = 0;
    /// <summary>
    /// The parent is set first so the local values that follow are relative to it.
    /// </summary>
    public void Init(Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent, Vector3 target, int score)
    {
        transform.parent = parent;
        transform.localPosition = localPosition;
        transform.localRotation = localRotation;
        transform.localScale = localScale;
        targetPos = target;
        damage = score;
        StartMove();
    }

    //开始移动
    void StartMove()
    {
        //旋转炮弹
        float angle = GetAngle(transform.position, targetPos);
        // GetAngle measures from the y axis, so this gives the z rotation from the x axis: a
        // target straight above becomes 90.
        angle = 90 - angle;
        transform.rotation = Quaternion.Euler(0, 0, angle);
        //子弹飞到怪物固定比例的位置

        Vector3 enemyPos;
        // Random.Range with ints excludes the upper bound, so each ratio is 0.00 to 0.05.
        float xRatio = UnityEngine.Random.Range(0, 6) / 100.0f;
        float yRatio = UnityEngine.Random.Range(0, 6) / 100.0f;
        // The static count is shared by all bullets and cycles 0 to 3: counts 0 and 2 shift the
        // aim toward +x,+y, counts 1 and 3 toward -x,-y, and z always drops by 0.1.
        if (shootTimes == 0)
        {
            enemyPos = new Vector3(targetPos.x + xRatio, targetPos.y + yRatio, targetPos.z - 0.1f);
        }
        else if (shootTimes == 1)
        {
            enemyPos = new Vector3(targetPos.x - xRatio, targetPos.y - yRatio, targetPos.z - 0.1f);
        }
        else if (shootTimes == 2)
        {
            enemyPos = new Vector3(targetPos.x + xRatio, targetPos.y + yRatio, targetPos.z - 0.1f);
        }
        else
        {
            enemyPos = new Vector3(targetPos.x - xRatio, targetPos.y - yRatio, targetPos.z - 0.1f);
        }
        shootTimes++;
        if (shootTimes > 3)
        {
            shootTimes = 0;
        }




        // The duration keeps a constant speed of 1.5 units per second; a 3 unit flight takes 2
        // seconds.
        float time = Vector3.Distance(transform.position, enemyPos) / speed;

        Sequence seq = DOTween.Sequence();
        seq.Insert(0, transform.DOMove(enemyPos, time).SetEase(Ease.Linear));
        // Runs after the linear move finishes.
        seq.AppendCallback(delegate ()
        {
            if (Logic.Instance.GameType == GameType.GT_STAGE)
            {
                Monster m = Logic.Instance.GetMonster();
                if (m != null)
                {
                    m.Attacked(new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z));
                }
            }
            else if (Logic.Instance.GameType == GameType.GT_PVP)
            {
                MonsterPVP m = Logic.Instance.GetMonsterPVP().GetComponent<MonsterPVP>();
                if (m != null)
                {
                    m.Attacked(new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z));
                }
            }
        });
    }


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

        // The offsets map the arctangent onto -180 to 180 from the y axis: (1,-1) gives -45 + 180
        // = 135, and (-1,-1) gives 45 - 180 = -135.
        float angle = Mathf.Atan(b.x / b.y) * 180 / Mathf.PI + angleOffset;
        return angle;
    }

}

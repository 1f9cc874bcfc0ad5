/*
 * Polls actionObj every physics step and treats its name as a pending event number. A numeric name
 * other than 0 is cast to Action and dispatched, then the name is reset to "0" so each event is
 * handled once.
 */
using UnityEngine;

public class EventTriger : MonoBehaviour
{
    public enum Action
    {
        defaultAction,
        updateTripple,
    }
    public Transform actionObj;
    void Start()
    {

    }

    void Update()
    {

    }
    void FixedUpdate()
    {
        string name = actionObj.name;

        // 将数字转换为事件
        int actionVal = 0;
        if (int.TryParse(name, out actionVal))
        {
            int num = int.Parse(name);
            if (num == 0)
            {
                return;
            }
            // A number with no matching case, such as 5, falls through the switch and is still
            // cleared.
            Action action = (Action)num;
            switch (action)
            {
                case Action.updateTripple:
                    {
                        Debug.Log("更新三消");
                    }
                    break;
            }

            //处理好后，将EventTriger上的num设置为0
            actionObj.name = "0";
        }
    }
}

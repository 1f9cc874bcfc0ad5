/*
 * Animates a shown amount so it counts to a new value whenever the InputField on this object
 * changes. The value is parsed from the field's string. A DOTween sequence on this transform then
 * steps the displayed number in equal increments while the Text child shakes, and on completion it
 * snaps to the exact value. DOKill(true) first completes any running count, so its OnComplete sets
 * number to the old target before the new offset is computed.
 */
using System;
using DG.Tweening;
using ixteria;
using UnityEngine;
using UnityEngine.UI;

namespace ixteria
{
    class NumberChangeEffect:MonoBehaviour
    {
        private long number ;
        int countChange = 20;
        float time = 1f;
        Text content;
        InputField hiddenContent;
        private void Awake()
        {
            content = transform.FindChild("Text").GetComponent<Text>();
            hiddenContent = this.gameObject.GetComponent<InputField>();
            hiddenContent.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(string str)
        {
            transform.DOKill(true);
            countChange = 20;
            long value = Convert.ToInt64(str);
            long offset = value - number;
            // Step per loop. An offset of 100 gives 5 over 20 loops. An offset of 105 also steps 5
            // to reach 100, and the final snap covers the rest. An offset of 7 or -7 gives 0, so
            // the step becomes 1 or -1 and the loop count becomes 7.
            long count = offset/countChange;
            if (count == 0)
            {
                if (offset>0)
                {
                    count = 1;
                }
                else
                {
                    count = -1;
                }
                countChange = Math.Abs((int) offset);
            }
            if (offset == 0)
            {
                offset = 0;
                content.text = FormatMoney.convert(value);
                number = value;
                return;
            }
            content.transform.DOShakeScale(time, new Vector3(0.3f, 0, 0), countChange, 90, true);
            Sequence s = DOTween.Sequence();
            s.SetTarget(transform);
            s.SetLoops(countChange);
            s.AppendInterval(time/countChange);
            s.AppendCallback(() =>
            {
                number += count;
                content.text = FormatMoney.convert(number) ;
            });
            s.OnComplete(() =>
            {
                content.transform.localScale = Vector3.one;
                content.text = FormatMoney.convert(value);
                number = value;
            });
        }
    }
}

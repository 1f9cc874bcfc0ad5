/*
 * Shows a fill fraction by sliding a mask object along its local x axis over 1.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BloodBar : MonoBehaviour
{
    public GameObject _mask;

    private float _percent;

    private Logic _logic = Logic.Instance;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void updatePercent(float percent)
    {
        _percent = percent;
        // Percent 1 puts the mask at x 0 and percent 0 at -0.208; 0.5 gives -0.104.
        float maskX = 0.208f * percent - 0.208f;
        Sequence seq = DOTween.Sequence();
        Vector3 position = new Vector3(maskX, 0f, 0f);
        seq.Append(_mask.gameObject.transform.DOLocalMove(position, 1.2f));
    }


}

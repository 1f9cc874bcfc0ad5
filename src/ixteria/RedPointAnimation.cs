/*
 * Turns its object into a red-dot badge. Awake adds an Image from one prefab's sprite and creates
 * a child RedPoint image from another. Start then loops forever: it waits delay seconds and
 * bounces the child twice, each time moving it down 2 units while scaling Y to scaleY and then
 * back. Every leg takes 0.3 seconds. The sequence is targeted at this component so that OnDestroy
 * can kill it by that target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ixteria
{
    class RedPointAnimation : MonoBehaviour
    {
        private GameObject aniObj;
        [SerializeField] private float delay;
        [SerializeField] private float scaleY;

        private void OnDestroy()
        {
            // The endless bounce stops with the badge. The dot is hidden first because Destroy only
            // takes effect at the end of the frame.
            DOTween.Kill(this);
            aniObj.SetActive(false);
            Destroy(aniObj);
        }

        void Awake()
        {
            var image = this.gameObject.AddComponent<Image>();
            // Takes the sprite from the loaded prefab's SpriteRenderer. This throws if the prefab
            // or that component is missing.
            image.sprite = Resources.Load<GameObject>("prefabs/ResRef/RedPoint_2").GetComponent<SpriteRenderer>()
                .sprite;
            image.SetNativeSize();
            aniObj = new GameObject("RedPoint");
            aniObj.transform.SetParent(transform);
            aniObj.transform.localPosition = new Vector3(-2.729878f, 1.999908f, 0);
            aniObj.transform.localScale = new Vector3(1, 1, 1);
            var img = aniObj.AddComponent<Image>();
            img.sprite = Resources.Load<GameObject>("prefabs/ResRef/RedPoint_1").GetComponent<SpriteRenderer>().sprite;
            img.SetNativeSize();
        }

        void Start()
        {
            if (this.aniObj==null)
            {
                return;
            }
            // The rest height and scale are captured once, so each bounce returns to the same
            // values instead of drifting.
            float scale = aniObj.transform.localScale.y;
            float posY = aniObj.transform.localPosition.y;
            
            Sequence s = DOTween.Sequence().SetTarget(this);
            s.SetLoops(-1);
            s.AppendInterval(delay);
            // The bounce tweens are started from this callback and are not part of the sequence,
            // so only delay sets the loop length. With a delay under 1.2 seconds, the next bounce
            // starts before the current one ends.
            s.AppendCallback(() =>
            {
                aniObj.transform.DOLocalMoveY(posY - 2, 0.3f);
                aniObj.transform.DOScaleY(this.scaleY, 0.3f).OnComplete(() =>
                {
                    aniObj.transform.DOLocalMoveY(posY, 0.3f);
                    aniObj.transform.DOScaleY(scale, 0.3f).OnComplete(() =>
                    {
                        aniObj.transform.DOLocalMoveY(posY-2, 0.3f);
                        aniObj.transform.DOScaleY(this.scaleY, 0.3f).OnComplete(() =>
                        {
                            aniObj.transform.DOLocalMoveY(posY, 0.3f);
                                aniObj.transform.DOScaleY(scale, 0.3f);
                        });
                    });
                });
            });
        }
    }
}

/*
 * Drives the launch screen's progress bar and retry panel. Initiate stores a label, a maximum and
 * a type, resolves the language, then resets the bar to zero. UpdateProgress turns a value into a
 * percent label and a bar width. SimulationProgressBegin fakes progress up to 50% with a looping
 * DOTween sequence on this transform, which SimulationProgressEnd kills before it fills the bar to
 * 100%. The two retry panels hide themselves and call back into the scene's GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ixteria;
using LuaFramework;

/// <summary>
/// LaunchController is designed for the launchView frame
/// </summary>
public class LaunchController : MonoBehaviour
{
    public Text detail;
    public Text progMsg;
    public RectTransform progMax;
    public RectTransform progCurr;
    public GameObject tryObj;

    /// <summary>
    /// _type picks the label in getShowDes (1, 2, 3 or anything else) and decides whether
    /// SimulationProgressEnd hides the bar; StopProgessSequence sets it to -1.
    /// </summary>
    string _msg;
    int _max_val;
    /// <summary>
    /// _language is 1 for Chinese text and 0 otherwise; it is set only in Initiate, so the retry
    /// panels read 0 until Initiate has run.
    /// </summary>
    int _language;
    int _type = 1;
    public LaunchController()
    {
    }



    void OnEnable()
    {
        progMsg.text = null;
    }

    public void Initiate(string msg, int max_val, int type)
    {
        // PlayerPrefs returns 0 for a missing key, so the system-language fallback below runs only
        // when -1 was actually stored.
        this._language = PlayerPrefs.GetInt("language");
        if (_language == -1)
        {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                _language = 1;
            }
            else {
                _language = 0;
            }
        }

        this._msg = msg;
        this._max_val = max_val;
        this._type = type;
        UpdateProgress(0);
    }

    public void LogDetail(string msg, bool prompt = true)
    {
        if (prompt)
        {
            progMsg.text = msg;
        }
    }

    public void TryDeal()
    {
        if (tryObj != null)
        {
            tryObj.SetActive(true);
            // Listeners are cleared first, so repeated calls leave exactly one handler on the
            // retry button.
            tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.RemoveAllListeners();
            tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.AddListener(() =>
            {
                tryObj.SetActive(false);

                GameObject obj = GameObject.Find("GameManager");
                GameManager GameManagerScript = obj.GetComponent<GameManager>();
                GameManagerScript.extralCallUpdate();
  
            });

            // Only the Chinese text is written here; for language 0 the panel keeps whatever text
            // its Text components already hold.
            if (_language == 1)
            {
                tryObj.transform.FindChild("con/retry/Text1").GetComponent<Text>().text = "无法连接";
                tryObj.transform.FindChild("con/retry/Text2").GetComponent<Text>().text = "无法连接到服务器,请重试一次";  
                tryObj.transform.FindChild("con/retry/Text3").GetComponent<Text>().text = "再试一次";
            }           
        }
    }

    public void TryConnectDeal()
    {
        if (tryObj != null)
        {
            tryObj.SetActive(true);
            tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.RemoveAllListeners();
            tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.AddListener(() =>
            {
                tryObj.SetActive(false);

                GameObject obj = GameObject.Find("GameManager");
                GameManager GameManagerScript = obj.GetComponent<GameManager>();
                GameManagerScript.extralCallCheckpackage();
   
            });
            if (_language == 1)
            {
                tryObj.transform.FindChild("con/retry/Text1").GetComponent<Text>().text = "无法连接";
                tryObj.transform.FindChild("con/retry/Text2").GetComponent<Text>().text = "无法连接到服务器,请重试一次";  
                tryObj.transform.FindChild("con/retry/Text3").GetComponent<Text>().text = "再试一次";
            }

        }
    }


    public void UpdateProgress(int curr_val)
    {
        this.progMax.gameObject.SetActive(true);
        this.progCurr.gameObject.SetActive(true);
        this.progMsg.gameObject.SetActive(true);
        // Example: a curr_val of 37 with a _max_val of 100 gives 37, shown as "37% " followed by
        // the current label.
        float percent = ((float)curr_val / (float)this._max_val) * 100;
        int wholePercent = (int)percent;

        this.progMsg.text = string.Format("{0}% {1}", wholePercent, getShowDes());
        // The bar's width is the same fraction of progMax's width, scaled by 0.99: with a max
        // width of 500, a value of 50 out of 100 gives 247.5, and a full bar stops at 495.
        this.progCurr.sizeDelta = new Vector2(this.progMax.sizeDelta.x * curr_val / this._max_val * 0.99f, this.progCurr.sizeDelta.y);
    }

    public void StopProgessSequence()
    {
        // Setting -1 makes getShowDes fall back to its default label and keeps
        // SimulationProgressEnd from hiding the bar.
        this._type = -1;
    }

    public void SimulationProgressBegin(int type = 1)
    {
        this.Initiate(string.Empty, 100, type);

        int progress = 0;

        this.SetActiveDeal();

        // Each loop waits 0.02s, then adds 2. Twenty-five loops reach 50 in about half a second,
        // so the simulated bar stops at 50%.
        var seq = DOTween.Sequence();
        // Targeting this transform lets SimulationProgressEnd stop the sequence through DOKill.
        seq.SetTarget(this.transform);
        seq.AppendInterval(0.02f);
        seq.AppendCallback(() =>
        {

            progress += 2;
            if (progress <= 50)
            {
                UpdateProgress(progress);
            }
        });
        seq.SetLoops(25);
    }

    public void SimulationProgressEnd()
    {
        this.transform.DOKill();

        UpdateProgress(100);

        var seq = DOTween.Sequence();
        seq.SetTarget(this.transform);
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            // Only type 3 hides the progress child, half a second after the bar shows 100%.
            if (this._type == 3)
            {
                this.transform.FindChild("progress").gameObject.SetActive(false);
            }
        });
    }

    public void SetActiveDeal(bool flag = true)
    {
        this.transform.FindChild("progress").gameObject.SetActive(flag);
    }

    public void ShowUI()
    {
        this.transform.FindChild("Image").GetComponent<Image>().DOFade(1, 0.2f);
    }

	//初始化
    public string getShowDes()
    {
        if (this._type == 1)
        {
            return "解压资源中 ...";
        }
        else if (this._type == 2)
        {
            return this._msg;
        }
        else if (this._type == 3)
        {
            return "资源初始化 ...";
        }

        return "加载中 ...";
    }

	//更新
    public string getUpdateDes(string fromVersion, string toVersion)
    {
        return string.Format("更新内容 从 {0} 到 {1} ...", fromVersion, toVersion);
    }
}

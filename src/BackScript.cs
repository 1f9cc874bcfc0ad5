/*
 * Wires a confirmation dialog: OK disables its own button, so it cannot be clicked again, and
 * calls ixteria.Tools.onClickBack; Cancel only hides this dialog object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 退出提示脚本
/// </summary>
public class BackScript : MonoBehaviour {
    public Button okBtn;
    public Button cancelBtn;
    public Text obj;

    void Start() {
        okBtn.onClick.AddListener(() =>
        {
            okBtn.enabled = false;
            ixteria.Tools.onClickBack();
        });
        cancelBtn.onClick.AddListener(() =>
        {   
            Debug.Log("cancelBtn");
            this.gameObject.SetActive(false);
        });
    }
}

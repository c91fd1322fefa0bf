/*
 * Switches the start menu among three panels, showing exactly one at a time; Start opens the start
 * panel, and StartBtn loads the game scene through SceneNavigator.
 */
using UnityEngine;

public class StartMenuManager : MonoBehaviour
{
    public GameObject[] buttonList;
    public GameObject start_pnl;
    public GameObject credit_pnl;
    public GameObject option_pnl;

    private void Start()
    {
        ReturnBtn();
    }

    public void OptionPanel()
    {
        option_pnl.SetActive(true);
        start_pnl.SetActive(false);
        credit_pnl.SetActive(false);
    }

    public void CreditPanel()
    {
        credit_pnl.SetActive(true);
        option_pnl.SetActive(false);
        start_pnl.SetActive(false);
    }

    public void ReturnBtn()
    {
        start_pnl.SetActive(true);
        credit_pnl.SetActive(false);
        option_pnl.SetActive(false);
    }

    public void StartBtn()
    {
        SceneNavigator.Instance.GoToGameScene();
    }
}

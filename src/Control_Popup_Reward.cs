/*
 * Reward popup that shows a fixed number for the chosen style and grants the reward through the
 * user database when it is dismissed. Init_RewardPopup routes both Button_Close and Button_Yes to
 * OnClick_Yes. That override grants according to Style and then falls through to the base close
 * path.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Control_Popup_Reward : Control_Popup
{
    public Button	Button_Close;

    public override void Init_RewardPopup(Style_Popup style, OnClick_Popup clickYes)
    {
        Style = style;
        Click_Yes = clickYes;

        // Only the two reward styles set the text; any other style leaves Descriptoion as it was.
        switch (Style)
        {
            case Style_Popup.GetRewardVideo:
                Descriptoion.text = "200";
                break;
            case Style_Popup.GetRewardLinkFacebook:
                Descriptoion.text = "500";
                break;
        }

        gameObject.SetActive( true );
        transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack,
            "oncompletetarget", gameObject,
            "oncomplete", "onCompleteShow"));

        Button_Close.onClick.AddListener(OnClick_Yes);

        if (Button_Yes != null)
            Button_Yes.onClick.AddListener(OnClick_Yes);
    }

    private void onCompleteShow()
    {
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Reward_Present);
    }

    /// <summary>
    /// A No press is logged and then takes the same path as Yes, so the grant happens either way.
    /// </summary>
    public override void OnClick_No()
    {
        Manager_Analytics.Event_String("RewardedCoin");
        OnClick_Yes();
    }

    public override void OnClick_Yes()
    {
        // Button_Close is cleared here because the base handler only clears Button_Yes and
        // Button_No.
        Button_Close.onClick.RemoveListener(OnClick_Yes);
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Reward_Present_Receive);

        switch (Style)
        {
            case Style_Popup.GetRewardVideo:
                Manager_GameDB.Instance.User.Get_Reward_Video_Coin();
                break;
            case Style_Popup.GetRewardLinkFacebook:
                Manager_GameDB.Instance.User.Get_Reward_Facebook_Link_Coin();
                break;
        }

        base.OnClick_Yes();
    }
}

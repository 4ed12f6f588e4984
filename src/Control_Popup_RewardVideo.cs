/*
 * Popup asking whether to watch a reward video. It scales in, wires Yes and No, and logs each
 * choice to Manager_Analytics before the base close path runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_Popup_RewardVideo : Control_Popup
{
    public Button Button_Close;

    public override void Init_RewardPopup(Style_Popup style, OnClick_Popup clickYes)
    {
        Style = style;
        Click_Yes = clickYes;

        gameObject.SetActive( true );
        transform.localScale = new Vector3( 0.2f, 0.2f, 0.2f );

        iTween.ScaleTo( gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack,
            "oncompletetarget", gameObject,
            "oncomplete", "onCompleteShow" ) );

        if ( Button_Yes != null )
            Button_Yes.onClick.AddListener( OnClick_Yes );

        if ( Button_No != null )
            Button_No.onClick.AddListener( OnClick_No );
    }

    /// <summary>
    /// Init_RewardPopup sets only Click_Yes, so the No path runs whatever Click_No the object
    /// already holds, which may be null.
    /// </summary>
    public override void OnClick_No()
    {
        Manager_Analytics.Event_String( "VideoView_No" );
        base.OnClick_No();
    }

    public override void OnClick_Yes()
    {
        Manager_Analytics.Event_String( "VideoView_Yes" );
        base.OnClick_Yes();
    }
}

using UnityEngine.UI;

// A button inside a native ad box (AdMob_NativeAdvanced wires its click).
public class UIMyButton : Button
{
}

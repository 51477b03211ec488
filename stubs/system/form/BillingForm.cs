// Stands in for the maker's shop screen (system.form.BillingForm): nothing can be bought. Opened, it
// says so in a native dialog, and it leaves the screen stack on its first update; no purchase is
// ever made. The game treats the shop as one of its own forms (Player.UpdateDatas reads its
// MyFormBase.backAlpha_), so this file is compiled with the game (src/Game.csproj), not with Stubs.
using kairo.unity.ui;
using kairo.unity.util;

namespace system.form {
public class BillingForm : global::form.MyFormBase {
    /// <summary>type: the shop page asked for.</summary>
    public BillingForm(int type) : base(type) {
    }

    public override bool Init() {
        Dialog dialog = new Dialog(0, Language.LT("ショップ"));
        dialog.SetText(Language.LT("購入できる商品はありません。"));
        dialog.Show();
        return true;
    }

    public override bool Update() {
        return IApplication.GetCurrentApp().GetFormManager().Pop();
    }
}
}

/// <summary>The options popup.</summary>
public class PopupOption : Popup {
}

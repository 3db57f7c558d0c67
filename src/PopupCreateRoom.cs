/// <summary>The popup for creating a room.</summary>
public class PopupCreateRoom : Popup {
}

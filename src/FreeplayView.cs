/// <summary>
/// The freeplay view, adding only a maxfuel value.
/// </summary>
public class FreeplayView : ModeView<FreeplayView> {
	public float maxfuel;
}

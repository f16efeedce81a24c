/// <summary>
/// The ball mode's view, adding nothing to the shared ModeView.
/// </summary>
public class BallView : ModeView<BallView> {
}

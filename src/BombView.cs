public class BombView : ModeView<BombView> {
	public PhotonPlayer bombOwner;
}

/// <summary>
/// The master hands the bomb to a random player, whose car shows it and gains time.
/// </summary>
public class BombView : ModeView<BombView> {
	public PhotonPlayer bombOwner;

	protected override void RoundStarted () {
		GiveToOne("GiveBomb");
	}

	[PunRPC]
	public void GiveBomb (PhotonPlayer owner) {
		bombOwner = owner;
	}

	void Update () {
		CountHolder(bombOwner, car => car.myBomb);
	}
}

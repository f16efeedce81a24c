/// <summary>
/// The master gives the crown to one random player, whose car shows it and accrues timeWithCrown.
/// </summary>
public class CrownView : ModeView<CrownView> {
	public PhotonPlayer crownOwner;

	protected override void RoundStarted () {
		GiveToOne("GiveCrown");
	}

	[PunRPC]
	public void GiveCrown (PhotonPlayer owner) {
		crownOwner = owner;
	}

	void Update () {
		CountHolder(crownOwner, car => car.myCrown);
	}
}

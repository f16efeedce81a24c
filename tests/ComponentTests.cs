using UnityEngine;
using Xunit;

// The engine and the services are static stand-ins: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
	[Fact]
	public void J19_Plates()
	{
		Engine.Reset();
		Plates plates = new GameObject("plates").AddComponent<Plates>();
		plates.plateF = new GameObject("plateF");
		plates.plateFReg = new GameObject("plateFReg");
		plates.plateR = new GameObject("plateR");
		plates.plateF.AddComponent<TextMesh>();
		plates.plateFReg.AddComponent<TextMesh>();
		plates.plateR.AddComponent<TextMesh>();
		plates.plateF.SetActive(false);
		plates.plateR.SetActive(false);

		plates.ShowPlates("A123BC", "77");
		Assert.True(plates.plateF.activeSelf);
		Assert.Equal("A123BC", plates.plateF.GetComponent<TextMesh>().text);
		Assert.Equal("77", plates.plateFReg.GetComponent<TextMesh>().text);
		Assert.False(plates.plateR.activeSelf);

		plates.HidePlates();
		Assert.False(plates.plateF.activeSelf);
	}
}

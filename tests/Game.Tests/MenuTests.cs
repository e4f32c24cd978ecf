using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	[Fact]
	public void TitleGoesToInstructionsAndBack() {
		using (Play p = new Play()) {
			p.Click("Instructions");
			Assert.True(p.Shows("Shoot peoples."));
			p.Click("Back");
			Assert.True(p.Shows("Button \"Play\""));
		}
	}
}

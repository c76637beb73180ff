using UnityEngine;
using Xunit;

public class GameTests {
	[Fact]
	public void GhostBlockIsPassableUntilTheBallLeavesIt () {
		var block = new GameObject ("block");
		var collider = block.AddComponent<Collider2D> ();
		var sprite = block.AddComponent<SpriteRenderer> ();
		block.AddComponent<Appearer> ();
		block.SendMessage ("Start");
		LeanTween.update (0.1f);
		Assert.True (collider.isTrigger);
		Assert.Equal (0.4f, sprite.color.a);
		block.SendMessage ("OnTriggerExit2D", collider);
		LeanTween.update (0.3f);
		Assert.False (collider.isTrigger);
		Assert.Equal (1f, sprite.color.a);
	}
}

// The start's screen: prints the scene's visible texts and buttons, the device dialogs of the stand-ins,
// and in GameScene the board as characters.
using System.Linq;
using AndroidNative;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class View
{
	/// On screen: active, not scaled to nothing, not faded out, and inside the camera's view (popups wait
	/// off screen at y 1500 and more, hidden buttons at x -3000).
	public static bool Visible(GameObject o)
	{
		if (!o.activeInHierarchy) return false;
		Vector3 p = o.transform.position;
		// The rows of a scroll list are on screen while the list is: the player scrolls to them.
		for (Transform t = o.transform; t.parent != null; t = t.parent)
			if (t.GetComponent<ResultItemController>() != null) { p = t.parent.position; break; }
		if (Mathf.Abs(p.x) > 1450 || Mathf.Abs(p.y) > 1450) return false;
		for (Transform t = o.transform; t != null; t = t.parent)
			if (t.localScale.x == 0 || t.localScale.y == 0) return false;
		return true;
	}

	public static bool Tappable(GameObject o)
	{
		tk2dUIItem item = o.GetComponent<tk2dUIItem>();
		BoxCollider box = o.GetComponent<BoxCollider>();
		return item != null && item.sendMessageTarget != null && !string.IsNullOrEmpty(item.SendMessageOnClickMethodName) && (box == null || box.enabled) && Visible(o);
	}

	public static string Show()
	{
		StringBuilder s = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
		foreach (GameObject o in Engine.Objects.Where(Visible))
		{
			tk2dTextMesh text = o.GetComponent<tk2dTextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text) && text.color.a > 0)
				s.Append("  " + o.name + ": " + text.text.Replace("\n", " / ") + "\n");
			tk2dUITextInput input = o.GetComponent<tk2dUITextInput>();
			if (input != null) s.Append("  " + o.name + " (text input): " + input.Text + "\n");
		}
		s.Append("buttons: " + string.Join(" ", Engine.Objects.Where(Tappable).Select(o => o.name).Distinct()) + "\n");
		// The stand-in's share sheet answers at once, so it is shown once and is then gone.
		if (AndroidSocialGate.LastShareText != null) s.Append("share sheet: " + AndroidSocialGate.LastShareText + (AndroidSocialGate.LastShareHadPicture ? " (with a picture)" : " (no picture)") + "\n");
		AndroidSocialGate.LastShareText = null;
		if (AndroidRateUsPopUp.Current != null)
			s.Append("dialog: " + AndroidRateUsPopUp.Current.title + " - " + AndroidRateUsPopUp.Current.message + "\n  answers: rate remind decline (tap one)\n");
		GameController gc = GameController.Instance;
		foreach (TutorialArrow arrow in Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TutorialArrow>()).Where(a => a != null && a.canPoint))
			s.Append("arrow: points at " + Target(gc, arrow.transform.position - new Vector3(0, 130, 0)) + "\n");
		if (gc != null && gc.grid != null && gc.grid[0, 0] != null) s.Append(Board(gc));
		return s.ToString();
	}

	/// What a tutorial arrow points at: the nearest button or board tile (it hangs 130 above and bobs 50).
	static string Target(GameController gc, Vector3 at)
	{
		var targets = Engine.Objects.Where(Tappable).Select(o => (name: o.name, pos: o.transform.position)).ToList();
		if (gc != null && gc.grid != null)
			for (int x = 0; x < 10; x++)
				for (int y = 0; y < 10; y++) targets.Add(("tile " + x + " " + y, gc.grid[x, y].transform.position));
		return targets.OrderBy(t => Vector2.Distance(t.pos, at)).Select(t => t.name).FirstOrDefault();
	}

	static readonly string Kinds = "player@ shieldS bomb* barellB enemyMeleem enemyArchera enemyBombb enemyRamr enemyHookh enemyWallerw enemyFlyingf enemyBlockerk enemyObstructoro enemyLeaperl enemyMimicx";

	static char Char(Tile t)
	{
		Unit u = t.unit;
		if (u != null && !u.isDead)
		{
			string k = u.unitType.ToString();
			char c = Kinds.Split(' ').First(e => e.Substring(0, e.Length - 1) == k).Last();
			return u.isStunned ? char.ToUpper(c) : c;
		}
		if (t.isHighlighted) return '+';
		// The game opens the exit by its sprite alone (GameController.CoMovePlayerToExit).
		if (t.isExit) return t.sprite.CurrentSprite.name.StartsWith("tileExitOpen") ? 'O' : 'X';
		if (t.hasRune) return "^v<>"[(int)t.runeDir];
		switch (t.type)
		{
			case Tile.Type.wall: return t.isSpikeWall ? '%' : t.isHookWall ? 'H' : '#';
			case Tile.Type.lava: return '~';
			default: return t.isCracked ? ',' : '.';
		}
	}

	static string Board(GameController gc)
	{
		StringBuilder s = new StringBuilder("board (x left to right, y top to bottom):\n   0123456789\n");
		for (int y = 0; y < 10; y++)
		{
			s.Append(" " + y + " ");
			for (int x = 0; x < 10; x++) s.Append(Char(gc.grid[x, y]));
			s.Append("\n");
		}
		s.Append("legend: . floor  , cracked floor  # wall  H hook wall  % spike wall  ~ lava  ^v<> rune  X exit (locked)  O exit (open)  + leap target\n");
		s.Append("        @ hero  S shield  * bomb  B barrel  m melee  a archer  b bomber  r ram  h hooker  w waller  f flyer  k blocker  o obstructor  l leaper  x mimic  (upper case: stunned)\n");
		s.Append("health " + gc.playerHealth + "  depth " + gc.depth + "/" + gc.maxDepth + "  chain " + gc.killChain + " (chained kills " + gc.chainedKills + ", best " + gc.maxChainedKill + ")"
			+ "  action " + gc.activeAction + (gc.canTap && !gc.isPause ? "  (your move)" : "") + "\n");
		return s.ToString();
	}
}

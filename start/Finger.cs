// The start's finger: taps a button as tk2d does, taps a board tile and drags from the hero as
// FingerGestures does (its gestures sent to InteractionController), and types into a text input.
using System.Linq;
using AndroidNative;
using UnityEngine;

public static class Finger
{
	public static string TapButton(string name)
	{
		string[] answers = { "rate", "remind", "decline" };
		if (AndroidRateUsPopUp.Current != null && answers.Contains(name))
		{
			AndroidRateUsPopUp.Current.Answer(new[] { AndroidDialogResult.RATED, AndroidDialogResult.REMIND, AndroidDialogResult.DECLINED }[System.Array.IndexOf(answers, name)]);
			return "";
		}
		// Of buttons with the same name, the touch hits the one nearest the camera (a popup over a screen).
		GameObject button = Engine.Objects.Where(o => o.name == name && View.Tappable(o)).OrderBy(o => o.transform.position.z).FirstOrDefault();
		if (button == null) return "no button " + name + " to tap\n";
		button.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		Engine.ReleaseMouse();
		button.GetComponent<tk2dUIItem>().SimulateClick();
		return "";
	}

	/// A tap hits a tile only where the tile's collider is on (the leap targets).
	public static string TapTile(int x, int y)
	{
		GameController gc = GameController.Instance;
		if (gc == null || gc.grid == null || x < 0 || y < 0 || x > 9 || y > 9) return "no board tile " + x + " " + y + "\n";
		BoxCollider box = gc.grid[x, y].boxCollider;
		GameObject hit = box != null && box.enabled ? box.gameObject : null;
		gc.interactionController.SendMessage("OnTap", new TapGesture { Selection = hit, Position = Vector2.zero });
		return "";
	}

	/// Drags far enough for n tiles: InteractionController counts round(d / (128 - 0.08 d)) tiles for a
	/// drag of d world units, so each step k goes 128k / (1 + 0.08k) units from the start.
	public static string Drag(string dir, int n)
	{
		GameController gc = GameController.Instance;
		if (gc == null) return "no board to drag on\n";
		Vector2 way = dir == "up" ? Vector2.up : dir == "down" ? Vector2.down : dir == "left" ? Vector2.left : dir == "right" ? Vector2.right : Vector2.zero;
		if (way == Vector2.zero) return "drag up, down, left or right\n";
		Camera cam = gc.interactionController.cam;
		Vector2 start = new Vector2(540, 960);
		float perPixel = (cam.ScreenToWorldPoint(new Vector3(start.x + 100, start.y, 0)).x - cam.ScreenToWorldPoint(new Vector3(start.x, start.y, 0)).x) / 100f;
		Send(gc, ContinuousGesturePhase.Started, start, start);
		Vector2 at = start;
		for (int k = 1; k <= n; k++)
		{
			at = start + way * (128f * k / (1f + 0.08f * k) / perPixel);
			Send(gc, ContinuousGesturePhase.Updated, start, at);
		}
		Send(gc, ContinuousGesturePhase.Ended, start, at);
		return "";
	}

	static void Send(GameController gc, ContinuousGesturePhase phase, Vector2 start, Vector2 at)
	{
		gc.interactionController.SendMessage("OnDrag", new DragGesture { Phase = phase, StartPosition = start, Position = at, TotalMove = at - start });
		Engine.Step();
	}

	public static string Type(string text)
	{
		GameObject o = Engine.Objects.FirstOrDefault(g => g.GetComponent<tk2dUITextInput>() != null && View.Visible(g));
		if (o == null) return "no text input to type into\n";
		o.GetComponent<tk2dUITextInput>().Text = text;
		return "";
	}
}

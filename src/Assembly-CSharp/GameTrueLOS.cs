/// <summary>
/// Traces line of sight over the hex grid by walking fixed step patterns outward from a root hex,
/// once in each of six rotations, and spending a sight budget on the terrain of every hex entered.
/// The main walk goes straight along the rotation and, at set step counts, forks into zigzag and
/// angled sub-walks, some of which fork again, so together they fan out across that sector. Every
/// visited hex passes through SetTrueFOW. There it either records whether a searched hex was
/// reached, or lowers, reveals or raises visibility for an alliance. The search fields are
/// thread-static, so each thread keeps its own search.
/// </summary>
public static class GameTrueLOS
{
	/// <summary>
	/// Non-null only during the boolean TrueLOS query. While it is set, SetTrueFOW checks for this
	/// hex instead of changing visibility.
	/// </summary>
	[System.ThreadStatic]
	private static Hex searchedHex;

	/// <summary>
	/// Accumulates across all paths; the query stops after the first rotation in which it turns
	/// true.
	/// </summary>
	[System.ThreadStatic]
	private static bool searchedHexFound;

	/// <summary>
	/// A hex always sees itself. Otherwise rotations 0 to 5 are walked with a null alliance, and
	/// searchedHex is cleared afterwards so later walks change visibility again.
	/// </summary>
	public static bool TrueLOS(Hex root, Hex target, int LOS, int categoryID, GameState gameState)
	{
		if (root.id == target.id)
		{
			return true;
		}
		searchedHex = target;
		searchedHexFound = false;
		for (int i = 0; i <= 5 && !searchedHexFound; i++)
		{
			TrueLOSPathUp(root, LOS, categoryID, null, gameState, false, 999, i, false, false);
		}
		searchedHex = null;
		return searchedHexFound;
	}

	public static void TrueLOS(Hex root, int LOS, int categoryID, Alliance alliance, GameState gameState, bool decrease, bool inPassing)
	{
		// The root hex is handled first: it is revealed when inPassing, otherwise lowered or
		// raised. Here inPassing wins over decrease, whereas inside SetTrueFOW decrease wins.
		if (!inPassing)
		{
			if (decrease)
			{
				GameLOS.VisibilityDecrease(root, alliance, gameState);
			}
			else
			{
				GameLOS.VisibilityIncrease(root, alliance, gameState);
			}
		}
		else
		{
			GameLOS.RevealHex(root, alliance, gameState);
		}
		for (int i = 0; i <= 5; i++)
		{
			TrueLOSPathUp(root, LOS, categoryID, alliance, gameState, false, 999, i, decrease, inPassing);
		}
	}

	/// <summary>
	/// Straight walk that ends when the budget is spent, when GetHex returns null past the map
	/// edge, or after breakCount steps. Each fork starts with the budget left at its hex.
	/// </summary>
	public static void TrueLOSPathUp(Hex currentHex, int LOSvalue, int categoryID, Alliance alliance, GameState gameState, bool noForks, int breakCount, int rotation, bool decrease, bool inPassing)
	{
		int x = currentHex.x;
		int y = currentHex.y;
		int num = 0;
		// The budget is checked before each step, so a hex is still entered and seen even when its
		// cost exhausts the budget. With budget 3 and terrain costs 2 and 2, both hexes are seen
		// and the walk stops at -1. The root's own terrain is never charged.
		while (LOSvalue > 0)
		{
			num++;
			MoveUp(ref x, ref y, rotation);
			SetTrueFOW(ref LOSvalue, ref currentHex, x, y, categoryID, alliance, gameState, decrease, inPassing);
			if (currentHex == null)
			{
				break;
			}
			if (!noForks)
			{
				// Forks come in mirrored pairs through flip: zigzags at steps 1 and 2, angled
				// walks capped at 6 steps at 3 and 4, and unforked, uncapped angled walks at 9 and
				// 10.
				switch (num)
				{
				case 1:
					TrueLOSPathUpRight(currentHex, LOSvalue, categoryID, alliance, gameState, false, false, rotation, decrease, inPassing);
					break;
				case 2:
					TrueLOSPathUpRight(currentHex, LOSvalue, categoryID, alliance, gameState, false, true, rotation, decrease, inPassing);
					break;
				case 3:
					TrueLOSPathRightUpThenUp(currentHex, LOSvalue, categoryID, alliance, gameState, false, 6, false, rotation, decrease, inPassing);
					break;
				case 4:
					TrueLOSPathRightUpThenUp(currentHex, LOSvalue, categoryID, alliance, gameState, false, 6, true, rotation, decrease, inPassing);
					break;
				case 9:
					TrueLOSPathRightUpThenUp(currentHex, LOSvalue, categoryID, alliance, gameState, true, 999, false, rotation, decrease, inPassing);
					break;
				case 10:
					TrueLOSPathRightUpThenUp(currentHex, LOSvalue, categoryID, alliance, gameState, true, 999, true, rotation, decrease, inPassing);
					break;
				}
			}
			if (num >= breakCount)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Zigzag that alternates a side step (up-right, or up-left when flip is set) with a straight
	/// step, starting with the side step. It has no step cap. Unless noForks is set, it forks into
	/// a two-straight-one-side walk at steps 4 and 10, and at step 8 into a single unforked
	/// straight step (breakCount 1).
	/// </summary>
	public static void TrueLOSPathUpRight(Hex currentHex, int LOSvalue, int categoryID, Alliance alliance, GameState gameState, bool noForks, bool flip, int rotation, bool decrease, bool inPassing)
	{
		int x = currentHex.x;
		int y = currentHex.y;
		int num = 0;
		bool flag = true;
		while (LOSvalue > 0)
		{
			num++;
			if (flag)
			{
				if (flip)
				{
					MoveUpLeft(ref x, ref y, rotation);
				}
				else
				{
					MoveUpRight(ref x, ref y, rotation);
				}
				flag = false;
			}
			else
			{
				MoveUp(ref x, ref y, rotation);
				flag = true;
			}
			SetTrueFOW(ref LOSvalue, ref currentHex, x, y, categoryID, alliance, gameState, decrease, inPassing);
			if (currentHex == null)
			{
				break;
			}
			if (noForks)
			{
				continue;
			}
			switch (num)
			{
			case 4:
				TrueLOSPathUpUpRight(currentHex, LOSvalue, categoryID, alliance, gameState, false, flip, rotation, decrease, inPassing);
				break;
			case 8:
				TrueLOSPathUp(currentHex, LOSvalue, categoryID, alliance, gameState, true, 1, rotation, decrease, inPassing);
				break;
			case 10:
				TrueLOSPathUpUpRight(currentHex, LOSvalue, categoryID, alliance, gameState, true, flip, rotation, decrease, inPassing);
				break;
			}
		}
	}

	/// <summary>
	/// Repeats two straight steps and then one side step, so steps 3, 6, 9 and so on go sideways.
	/// At step 5, unless noForks is set, it forks an unforked straight walk with no cap.
	/// </summary>
	public static void TrueLOSPathUpUpRight(Hex currentHex, int LOSvalue, int categoryID, Alliance alliance, GameState gameState, bool noForks, bool flip, int rotation, bool decrease, bool inPassing)
	{
		int x = currentHex.x;
		int y = currentHex.y;
		int num = 0;
		int num2 = 0;
		while (LOSvalue > 0)
		{
			num++;
			if (num2 < 2)
			{
				MoveUp(ref x, ref y, rotation);
				num2++;
			}
			else
			{
				if (flip)
				{
					MoveUpLeft(ref x, ref y, rotation);
				}
				else
				{
					MoveUpRight(ref x, ref y, rotation);
				}
				num2 = 0;
			}
			SetTrueFOW(ref LOSvalue, ref currentHex, x, y, categoryID, alliance, gameState, decrease, inPassing);
			if (currentHex == null)
			{
				break;
			}
			if (!noForks && num == 5)
			{
				TrueLOSPathUp(currentHex, LOSvalue, categoryID, alliance, gameState, true, 999, rotation, decrease, inPassing);
			}
		}
	}

	/// <summary>
	/// One side step, then straight steps, stopping after breakCount steps. At step 4, unless
	/// noForks is set, it forks an unforked, uncapped copy of itself on the same side.
	/// </summary>
	public static void TrueLOSPathRightUpThenUp(Hex currentHex, int LOSvalue, int categoryID, Alliance alliance, GameState gameState, bool noForks, int breakCount, bool flip, int rotation, bool decrease, bool inPassing)
	{
		int x = currentHex.x;
		int y = currentHex.y;
		int num = 0;
		while (LOSvalue > 0)
		{
			num++;
			if (num == 1)
			{
				if (flip)
				{
					MoveUpLeft(ref x, ref y, rotation);
				}
				else
				{
					MoveUpRight(ref x, ref y, rotation);
				}
			}
			else
			{
				MoveUp(ref x, ref y, rotation);
			}
			SetTrueFOW(ref LOSvalue, ref currentHex, x, y, categoryID, alliance, gameState, decrease, inPassing);
			if (currentHex == null)
			{
				break;
			}
			if (!noForks && num == 4)
			{
				TrueLOSPathRightUpThenUp(currentHex, LOSvalue, categoryID, alliance, gameState, true, 999, flip, rotation, decrease, inPassing);
			}
			if (num >= breakCount)
			{
				break;
			}
		}
	}

	/// <summary>
	/// currentHex becomes the hex at (x, y), and a null result tells the caller to stop. The
	/// terrain cost is subtracted before the hex is marked, so the hex is seen even when it uses up
	/// the budget. Precedence: search check, then decrease, then reveal, then increase.
	/// </summary>
	public static void SetTrueFOW(ref int LOSvalue, ref Hex currentHex, int x, int y, int categoryID, Alliance alliance, GameState gameState, bool decrease, bool inPassing)
	{
		currentHex = Map.GetHex(x, y);
		if (currentHex != null)
		{
			LOSvalue -= GetHexLOSVal(currentHex, categoryID, gameState);
			if (searchedHex != null)
			{
				searchedHexFound |= currentHex.id == searchedHex.id;
			}
			else if (decrease)
			{
				GameLOS.VisibilityDecrease(currentHex, alliance, gameState);
			}
			else if (inPassing)
			{
				GameLOS.RevealHex(currentHex, alliance, gameState);
			}
			else
			{
				GameLOS.VisibilityIncrease(currentHex, alliance, gameState);
			}
		}
	}

	public static int GetHexLOSVal(Hex hex, int categoryID, GameState gameState)
	{
		// categoryID indexes the terrain's LOS array, so it must lie within that array.
		return hex.GetTerrainTypeStats(gameState).LOS[categoryID];
	}

	/// <summary>
	/// Rotation r walks r places along the sequence up, up-right, down-right, down, down-left,
	/// up-left, reusing the unrotated moves; rotation 2, for example, moves down-right. A rotation
	/// outside 0 to 5 leaves x and y unchanged.
	/// </summary>
	public static void MoveUp(ref int x, ref int y, int rotation)
	{
		switch (rotation)
		{
		case 0:
			y++;
			break;
		case 1:
			MoveUpRight(ref x, ref y, 0);
			break;
		case 2:
			MoveDownRight(ref x, ref y);
			break;
		case 3:
			MoveDown(ref x, ref y);
			break;
		case 4:
			MoveDownLeft(ref x, ref y);
			break;
		case 5:
			MoveUpLeft(ref x, ref y, 0);
			break;
		}
	}

	public static void MoveDown(ref int x, ref int y)
	{
		y--;
	}

	/// <summary>
	/// Columns are offset by parity. From an even column up-right also raises y; from an odd column
	/// only x changes. So (2,5) goes to (3,6), and (3,5) goes to (4,5). Each rotation shifts the
	/// direction one further along the same sequence.
	/// </summary>
	public static void MoveUpRight(ref int x, ref int y, int rotation)
	{
		switch (rotation)
		{
		case 0:
			if (x % 2 == 0)
			{
				x++;
				y++;
			}
			else
			{
				x++;
			}
			break;
		case 1:
			MoveDownRight(ref x, ref y);
			break;
		case 2:
			MoveDown(ref x, ref y);
			break;
		case 3:
			MoveDownLeft(ref x, ref y);
			break;
		case 4:
			MoveUpLeft(ref x, ref y, 0);
			break;
		case 5:
			MoveUp(ref x, ref y, 0);
			break;
		}
	}

	/// <summary>
	/// Mirror of up-right: from an even column only x changes, so (2,5) goes to (3,5); from an odd
	/// column y also drops, so (3,5) goes to (4,4).
	/// </summary>
	public static void MoveDownRight(ref int x, ref int y)
	{
		if (x % 2 == 0)
		{
			x++;
			return;
		}
		x++;
		y--;
	}

	/// <summary>
	/// Unrotated, (2,5) goes to (1,6) and (3,5) goes to (2,5). Rotation 1 turns this into plain up,
	/// and the later rotations continue along the sequence.
	/// </summary>
	public static void MoveUpLeft(ref int x, ref int y, int rotation)
	{
		switch (rotation)
		{
		case 0:
			if (x % 2 == 0)
			{
				x--;
				y++;
			}
			else
			{
				x--;
			}
			break;
		case 1:
			MoveUp(ref x, ref y, 0);
			break;
		case 2:
			MoveUpRight(ref x, ref y, 0);
			break;
		case 3:
			MoveDownRight(ref x, ref y);
			break;
		case 4:
			MoveDown(ref x, ref y);
			break;
		case 5:
			MoveDownLeft(ref x, ref y);
			break;
		}
	}

	public static void MoveDownLeft(ref int x, ref int y)
	{
		if (x % 2 == 0)
		{
			x--;
			return;
		}
		x--;
		y--;
	}
}

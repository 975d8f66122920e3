// The start: `level` builds the level scene, runs it a few seconds and prints the board; `map`
// builds the map scene with the prize wheel and prints what the wheel's panel shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using S = M_SquareState;

public static class Program
{
    public static int Main(string[] args)
    {
        // With no argument, which is "" and matches neither mode, so the usage branch runs.
        string which = args.Length > 0 ? args[0] : "";
        if (which == "level")
        {
            // ExampleLevel is handed in as configure, so its squares, key and sun are on the
            // LevelManager before the scene wakes and LevelManager.Start lays them out.
            LevelScene scene = Scenes.Level(ExampleLevel);
            Engine.Run(3f);
            // The board is read after the run, so it shows the state three seconds in, not the
            // data as loaded.
            PrintBoard(scene.Board);
            PrintKeysAndSuns();
        }
        else if (which == "map")
        {
            TurnTableManager wheel = Scenes.Map();
            Engine.Run(2f);
            PrintWheel(wheel);
        }
        else
        {
            Console.Error.WriteLine("usage: dotnet run --project examples/Scene -- level|map");
            // Returns before Engine.Errors is read: 2 means a bad argument, while 1 and 0 below
            // tell whether the run logged errors.
            return 2;
        }
        return Engine.Errors.Count == 0 ? 0 : 1;
    }

    /// <summary>
    /// The level's data: ice of several layers, rope locks, stones, a book, a gift box, a
    /// scorched square, a hole, a gold key over ice and a sun over four frozen cells.
    /// </summary>
    private static void ExampleLevel(LevelManager level)
    {
        level.isMod_Scorched = true;
        // The 81 states run row by row from (0,0), so cell (x,y) is index y*9+x: the Lock1 at
        // index 2 is cell (2,0), and the Empty at index 31 is cell (4,3), a hole since Empty is
        // 100. PrintBoard prints from y=8 down, so the row marked row 0 comes last.
        level.m_SquareStates = new[]
        {
            S.Normal, S.Normal, S.Lock1, S.Lock2, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal,       // row 0
            S.Normal, S.Block1, S.Normal, S.Normal, S.Normal, S.Book3, S.Normal, S.Block3, S.Normal,      // row 1
            S.Normal, S.Normal, S.Normal, S.ScorchedPlace, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal,
            S.Normal, S.Frozen3, S.Frozen4, S.Normal, S.Empty, S.Normal, S.SantaGift, S.Normal, S.Normal, // row 3
            S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal,
            S.Normal, S.Normal, S.Frozen2, S.Frozen2, S.Normal, S.Frozen1, S.Frozen1, S.Normal, S.Normal, // row 5
            S.Normal, S.Normal, S.Frozen1, S.Frozen2, S.Normal, S.Frozen1, S.Frozen1, S.Normal, S.Normal,
            S.Normal, S.Normal, S.Frozen1, S.Frozen1, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal,   // row 7
            S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal, S.Normal,
        };
        // An x of 2.5 centres the key between cells 2 and 3 of row 6, which are Frozen1 and
        // Frozen2 above, so it starts under ice.
        level.m_KeyPlaces = new[] { new LevelManager.KeyPlace { m_Pos = new Vector2(2.5f, 6) } };
        // The sun takes (5,5), (6,5), (5,6) and (6,6), all Frozen1 above; LevelManager centres it
        // at (5.5,5.5).
        level.m_PendPoses = new[] { new Vector2(5, 5) };
    }

    private static void PrintBoard(M_GamePlay board)
    {
        Console.WriteLine("Level \"" + Application.loadedLevelName + "\": the board, cell (x,y): square state, item colour/type/power");
        // y counts down from 8 so the top row prints first; x runs left to right within it.
        for (int y = 8; y >= 0; y--)
        {
            for (int x = 0; x < 9; x++)
            {
                GameObject item = board.ItemPool[x, y];
                string shown = "empty";
                if (item != null)
                {
                    ItemManager m = item.GetComponent<ItemManager>();
                    shown = m.m_Color + "/" + m.ItemType + "/" + m.m_Power;
                }
                // A rope shows as a floor child named "Lock(Clone)", the name Unity gives an
                // instance of the "Lock" prefab, so renaming that prefab hides every rope here.
                string rope = board.FloorPool[x, y].transform.Find("Lock(Clone)") != null ? " under a rope" : "";
                Console.WriteLine("(" + x + "," + y + ") " + board.FloorPool[x, y].SquareState + ": " + shown + rope);
            }
        }
    }

    /// <summary>The gold keys and suns, by the cell they are centred on.</summary>
    private static void PrintKeysAndSuns()
    {
        // FindObjectsOfType skips inactive objects, so the templates under the inactive "Prefabs"
        // object are left out and only placed keys and suns print.
        foreach (GoldKeyManager key in UnityEngine.Object.FindObjectsOfType<GoldKeyManager>())
        {
            Console.WriteLine("gold key centred on " + Cell(key.transform));
        }
        foreach (PendItemManager sun in UnityEngine.Object.FindObjectsOfType<PendItemManager>())
        {
            Console.WriteLine("sun centred on " + Cell(sun.transform));
        }
    }

    private static string Cell(Transform t)
    {
        // Undoes LevelManager.CellPosition at 160 units per cell: a sun centred at (5.5,5.5) sits
        // at (240,240), and 240/160+4 gives 5.5 again.
        return "(" + (t.position.x / 160 + 4) + "," + (t.position.y / 160 + 4) + ")";
    }

    /// <summary>A slot turned -pos * 45 degrees sits at pos.</summary>
    private static int Position(TableManager slot)
    {
        // A slot at z 315 gives (360-315)/45 = 1, slot 1; a slot at z 0 gives 360/45 = 8, which %
        // 8 turns into slot 0.
        return Mathf.RoundToInt((360 - slot.transform.localRotation.eulerAngles.z) / 45) % 8;
    }

    private static void PrintWheel(TurnTableManager wheel)
    {
        // The inner Scaler under the outer one, as Scenes.Map nests them; renaming either makes
        // Find return null here.
        Transform panel = wheel.transform.Find("Scaler/Scaler");
        Console.WriteLine("Prize wheel (" + Application.loadedLevelName + "), slots clockwise from the top:");
        // Scenes.Map creates Tables with no children, so every slot found here was added after the
        // scene woke.
        TableManager[] slots = panel.Find("RewardTable/Tables").gameObject.GetComponentsInChildren<TableManager>();
        foreach (TableManager slot in slots.OrderBy(Position))
        {
            Console.WriteLine("slot " + Position(slot) + ": " + slot.m_RewardImage.sprite.name + (slot.m_RareMark.activeSelf ? " (rare)" : ""));
        }
        Transform button = panel.Find("RewardTable/Button");
        // An active Text_Free picks the free label; otherwise the gold price text is shown.
        Console.WriteLine(button.Find("Text_Free").gameObject.activeSelf
            ? "Spin: " + button.Find("Text_Free").GetComponent<Text>().text
            : "Spin price: " + button.Find("Image_Gold/Text_Gold").GetComponent<Text>().text + " gold");
    }
}

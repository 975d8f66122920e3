// The start: `level` builds the level scene, runs it a few seconds and prints the board; `map`
// builds the map scene with the prize wheel and prints what the wheel's panel shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string which = args.Length > 0 ? args[0] : "";
        if (which == "level")
        {
            LevelScene scene = Scenes.Level();
            Engine.Run(3f);
            PrintBoard(scene.Board);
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
            return 2;
        }
        return Engine.Errors.Count == 0 ? 0 : 1;
    }

    private static void PrintBoard(M_GamePlay board)
    {
        Console.WriteLine("Level \"" + Application.loadedLevelName + "\": the board, cell (x,y): square state, item colour/type/power");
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
                Console.WriteLine("(" + x + "," + y + ") " + board.FloorPool[x, y].SquareState + ": " + shown);
            }
        }
    }

    /// <summary>A slot turned -pos * 45 degrees sits at pos.</summary>
    private static int Position(TableManager slot)
    {
        return Mathf.RoundToInt((360 - slot.transform.localRotation.eulerAngles.z) / 45) % 8;
    }

    private static void PrintWheel(TurnTableManager wheel)
    {
        Transform panel = wheel.transform.Find("Scaler/Scaler");
        Console.WriteLine("Prize wheel (" + Application.loadedLevelName + "), slots clockwise from the top:");
        TableManager[] slots = panel.Find("RewardTable/Tables").gameObject.GetComponentsInChildren<TableManager>();
        foreach (TableManager slot in slots.OrderBy(Position))
        {
            Console.WriteLine("slot " + Position(slot) + ": " + slot.m_RewardImage.sprite.name + (slot.m_RareMark.activeSelf ? " (rare)" : ""));
        }
        Transform button = panel.Find("RewardTable/Button");
        Console.WriteLine(button.Find("Text_Free").gameObject.activeSelf
            ? "Spin: " + button.Find("Text_Free").GetComponent<Text>().text
            : "Spin price: " + button.Find("Image_Gold/Text_Gold").GetComponent<Text>().text + " gold");
    }
}

/*
 * Drives the BattleRoyaleTycoon park through typed UI commands in one in-process HostRun, then
 * checks both the printed screen and the game's static state (buildingsHandler, Bank, Worker,
 * itemsHandler). Every test starts from the main menu through Play, and most build on a food kiosk
 * placed with the same pixel drags. ParkWithOpenKiosk chains Play and OpenKiosk, and the order
 * inside OpenKiosk matters: a kiosk only opens once its entrance and a worker exist. Money is
 * checked as screen text in dollars, while the revenue log counts in hundredths, so 5.00 is 500.
 */
using System.IO;
using System.Linq;
using BattleRoyaleTycoon;
using Xunit;
using static BattleRoyaleTycoon.Park;

/// <summary>BattleRoyaleTycoon as a player runs it from the menu's Play window, and the rules it rests on.</summary>
[Collection("Program")]
public class BattleRoyaleTycoonTests {
    /// <summary>
    /// Every BattleRoyaleTycoon window sits under this canvas path, so each UI path below is built
    /// on it.
    /// </summary>
    private const string B = "UICanvas/BRTCanvas/";
    private const string Kiosk = B + "BRT_Window_BuildFoodKiosk/";
    private const string Items = B + "BRT_Window_Items/";
    // The camera looks at the park entrance (512, 250) at 2 pixels a world unit; the kiosk takes the
    // 5x5 cells from (450, 300), its entrance and exit on its lower row.
    private const string PlaceKiosk = "drag 521 465 561 505";
    /// <summary>
    /// A single-point drag clicks one cell. This one is 20 pixels right of the kiosk's first
    /// corner, which is 10 world units at 2 pixels a unit.
    /// </summary>
    private const string PlaceEntrance = "drag 541 465 541 465";
    /// <summary>
    /// The exit is the kiosk's corner cell itself, on the same screen row as the entrance.
    /// </summary>
    private const string PlaceExit = "drag 521 465 521 465";

    /// <summary>Main menu, Play, then one of the Play window's BattleRoyaleTycoon buttons.</summary>
    private static HostRun Play(string button = "BattleRoyaleTycoon") {
        // Starting the session on the main menu scene skips the intro and the language choice.
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        // Space closes the press-any-button window. The 30 frames at the end let the park scene
        // load before the first command is sent to it.
        run.Do("frames 2", "key Space", "frames 2", "click Canvas/Window_MainMenu/Play/MouseButton", "frames 2",
            "click Canvas/Window_Play/" + button + "/MouseButton", "frames 30");
        return run;
    }

    /// <summary>A new park with a food kiosk placed, its entrance and exit set, a worker hired and the kiosk open.</summary>
    private static HostRun ParkWithOpenKiosk() {
        HostRun run = Play();
        // A new park opens with the assistant window, which is closed here before building.
        run.Do("click " + B + "BRT_Window_Assistant/closeBtn");
        OpenKiosk(run, "FoodKiosk", PlaceKiosk, PlaceEntrance, PlaceExit);
        return run;
    }

    /// <summary>Places a kiosk through the build menu, sets its entrance and exit, hires its worker and opens it.</summary>
    private static void OpenKiosk(HostRun run, string type, string place, string entrance, string exit) {
        string window = B + "BRT_Window_Build" + type + "/";
        // The first single-point drag after entranceBtn sets the entrance and the second sets the
        // exit. The worker is hired before openCloseBtn, since opening needs both an entrance and
        // a worker.
        run.Do("click " + B + "BRT_Window_BuildMenu/" + type + "Btn", place, "frames 2", "click " + window + "entranceBtn", entrance, "frames 2", exit, "frames 2",
            "click " + window + "workers/showWorkerBtnsBtn", "click " + window + "workers/addWorkerBtn", "click " + window + "openCloseBtn", "frames 2");
    }

    private static FoodKiosk.BuildingComplete GetKiosk() {
        // `as` gives null when there is no food kiosk, and ABuildingTheBankCannotPayForIsRefused
        // relies on that null.
        return buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.FoodKiosk) as FoodKiosk.BuildingComplete;
    }

    /// <summary>Frames until the condition holds, at most the given number.</summary>
    private static void RunUntil(HostRun run, System.Func<bool> condition, int maxFrames) {
        // The condition is checked before each 100-frame step, so 8000 allows at most 80 steps. A
        // condition that already holds runs no frames, and a timeout is not a failure by itself:
        // the assertion that follows catches it.
        for (int frames = 0; frames < maxFrames && !condition(); frames += 100) run.Do("frames 100");
    }

    [Fact]
    public void ANewParkShowsItsEntranceWarehouseAndStartingGold() {
        HostRun run = Play();
        string info = run.Screen(B + "BRT_Window_Info");
        Assert.Contains("parkNameText \"Shooty Land\"", info);
        // Every money check below starts from this 50000.
        Assert.Contains("goldText \"$50000.00\"", info);
        Assert.Contains("dateText \"January 1\"", info);
        Assert.Contains("Shooty Land", run.Screen(B + "BRT_Window_Assistant"));
        Assert.Contains("EntranceParkName \"Shooty Land\"", run.Screen());
        Assert.NotNull(buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.Warehouse));
    }

    [Fact]
    public void APlacedFoodKioskCostsGoldAndOpensOnceItHasAnEntranceAndAWorker() {
        HostRun run = Play();
        run.Do("click " + B + "BRT_Window_BuildMenu/FoodKioskBtn");
        Assert.Contains("text \"$1000.00\"", run.Screen(B + "BRT_Window_Info/cost"));
        run.Do(PlaceKiosk, "frames 2");
        // Placing the kiosk costs its listed 1000, so 50000 becomes 49000.
        Assert.Contains("goldText \"$49000.00\"", run.Screen(B + "BRT_Window_Info"));
        // Before it can open, the kiosk lists the two things it still needs.
        Assert.Contains("text \"Entrance\\nWorkers\\n\"", run.Screen(Kiosk + "requirements"));
        run.Do("click " + Kiosk + "entranceBtn", PlaceEntrance, "frames 2", PlaceExit, "frames 2",
            "click " + Kiosk + "workers/showWorkerBtnsBtn", "click " + Kiosk + "workers/addWorkerBtn", "click " + Kiosk + "openCloseBtn", "frames 2");
        Assert.Contains("text \"OPEN\"", run.Screen(Kiosk + "openCloseBtn"));
        Assert.Contains("workerText \"1\"", run.Screen(Kiosk + "workers"));
        // 49000 minus 200 spent between placing the kiosk and opening it gives 48800.
        Assert.Contains("goldText \"$48800.00\"", run.Screen(B + "BRT_Window_Info"));
        Assert.Equal(BaseBuildingComplete.OpenState.Open, GetKiosk().GetOpenState());
    }

    [Fact]
    public void GuestsBuyAtTheOpenKioskAndARaisedPriceChangesWhatASalePays() {
        HostRun run = ParkWithOpenKiosk();
        DataLog dataLog = GetKiosk().GetDataLog();
        // revenueList's last entry totals the sales so far. The first sale at the default price of
        // 5.00 makes it 500.
        RunUntil(run, () => dataLog.revenueList.Last().amount > 0, 8000);
        Assert.Equal(500, dataLog.revenueList.Last().amount);
        // A click on a guest (through the camera, 2 pixels a world unit) shows its needs.
        UnityEngine.Vector3 screen = UnityEngine.Camera.main.WorldToScreenPoint(Guest.guestList[0].GetPosition() + new UnityEngine.Vector3(0, 4));
        run.Do("drag " + screen.x + " " + screen.y + " " + screen.x + " " + screen.y);
        Assert.Contains("Hunger", run.Screen(B + "BRT_Window_Guest"));
        run.Do("click " + Kiosk + "cost/costBtn", "click " + Kiosk + "cost/increaseCostBtn", "frames 2");
        Assert.Contains("costText \"6.00\"", run.Screen(Kiosk + "cost"));
        RunUntil(run, () => dataLog.revenueList.Last().amount > 500, 8000);
        // After the raise to 6.00 the next sale adds 600 to the 500 already logged, so the total
        // reads 1100.
        Assert.Equal(500 + 600, dataLog.revenueList.Last().amount);
    }

    [Fact]
    public void ATransporterCarriesABoughtItemToTheWarehouseAndItSellsForHalf() {
        HostRun run = Play();
        run.Do("click " + Items + "transporters/increaseBtn", "click " + Items + "Pistol/buyBtn", "frames 60");
        Assert.Contains("text \"1 / 1\"", run.Screen(Items + "transporters"));
        // 50000 becomes 49700 once the transporter slot and the pistol are bought.
        Assert.Contains("goldText \"$49700.00\"", run.Screen(B + "BRT_Window_Info"));
        // It sells once the transporter has put it down in the warehouse.
        RunUntil(run, () => run.Do("click " + Items + "Pistol/sellBtn") != null && itemsHandler.GetItemCountOfType(V_Item.Type.Pistol) == 0, 6000);
        Assert.Contains("text \"Pistol 0\"", run.Screen(Items + "Pistol"));
        // The sale adds 50: 49700 becomes 49750.
        Assert.Contains("goldText \"$49750.00\"", run.Screen(B + "BRT_Window_Info"));
    }

    [Fact]
    public void AMonthEndSavesAndContinueLoadsTheSameParkBack() {
        HostRun run = ParkWithOpenKiosk();
        string saves = Path.Combine(HostRun.DataPath, "Saves");
        // The folder may not exist before the first save, so its count then starts at 0.
        int savesBefore = Directory.Exists(saves) ? Directory.GetFiles(saves, "*.svb").Length : 0;
        // 5500 frames carry the date past one month end, and that month end writes one save.
        run.Do("frames 5500");
        Assert.Contains("dateText \"February 1\"", run.Screen(B + "BRT_Window_Info"));
        Assert.Equal(savesBefore + 1, Directory.GetFiles(saves, "*.svb").Length);
        // Latin1 maps each byte to one character, so the regex can find goldAmount anywhere in the
        // file. The newest file by write time is the one just written.
        string save = File.ReadAllText(Directory.GetFiles(saves, "*.svb").OrderBy(File.GetLastWriteTime).Last(), System.Text.Encoding.Latin1);
        // \W* skips the quotes, colon or other non-word bytes between the key and its digits.
        long goldAtSave = long.Parse(System.Text.RegularExpressions.Regex.Match(save, @"goldAmount\W*(\d+)").Groups[1].Value);
        // The kiosk's waiting queue is serialized before the reload, so it can be compared with
        // the loaded one.
        string queue = GetKiosk().GetWaitingQueue().Save();

        Play("BattleRoyaleTycoon_Continue");
        Assert.Equal(goldAtSave, Bank.GetGoldAmount());
        // The park holds two buildings: the warehouse that comes with it and the kiosk.
        Assert.Equal(2, buildingsHandler.GetFullBuildingCompleteList().Count);
        Assert.True(GetKiosk().HasEntrance() && GetKiosk().IsOpenForGuests());
        Assert.Equal(queue, GetKiosk().GetWaitingQueue().Save());
    }

    [Fact]
    public void ABuildingTheBankCannotPayForIsRefused() {
        HostRun run = Play();
        // Replaces the bank's gold before the kiosk is placed.
        Bank.Load("{\"goldAmount\":50000}");
        run.Do("click " + B + "BRT_Window_BuildMenu/FoodKioskBtn", PlaceKiosk, "frames 2");
        Assert.Null(GetKiosk());
        // A refused kiosk leaves no building and takes no gold.
        Assert.Equal(50000, Bank.GetGoldAmount());
        Assert.Contains("Cannot afford", run.Screen());
    }

    [Fact]
    public void AGuestsNeedChoosesTheKioskThatFillsIt() {
        HostRun run = ParkWithOpenKiosk();
        // The drink kiosk takes the 5x5 cells from (400, 300).
        OpenKiosk(run, "DrinkKiosk", "drag 421 465 461 505", "drag 441 465 441 465", "drag 421 465 421 465");
        Assert.Equal(new BaseBuildingComplete[] { GetKiosk() }, BaseBuildingComplete.GetNeedBuildingGuestValidList(Guest.Need.Type.Hunger));
        // A thirsty guest's only valid building is the drink kiosk.
        Assert.Equal(BuildingsHandler.BuildingType.DrinkKiosk, BaseBuildingComplete.GetNeedBuildingGuestValidList(Guest.Need.Type.Thirst).Single().GetBuildingType());
    }

    [Fact]
    public void HiringAWorkerRaisesTheMonthlyWages() {
        HostRun run = Play();
        run.Do("click " + B + "BRT_Window_BuildMenu/FoodKioskBtn", PlaceKiosk, "frames 2");
        // Hiring needs no entrance, so the wages are read with the kiosk only placed.
        int wages = Worker.GetWorkerTotalWages().amount;
        run.Do("click " + Kiosk + "workers/showWorkerBtnsBtn", "click " + Kiosk + "workers/addWorkerBtn", "frames 2");
        // Each hired worker adds 100 to the month's total wages.
        Assert.Equal(wages + 100, Worker.GetWorkerTotalWages().amount);
    }

    [Fact]
    public void TwoKiosksSideBySideAreBothPlaced() {
        HostRun run = Play();
        // The second kiosk takes the 5x5 cells right of the first one's, from (475, 300).
        run.Do("click " + B + "BRT_Window_BuildMenu/FoodKioskBtn", PlaceKiosk, "frames 2", "click " + Kiosk + "closeBtn",
            "click " + B + "BRT_Window_BuildMenu/FoodKioskBtn", "drag 571 465 611 505", "frames 2");
        Assert.Equal(2, buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.FoodKiosk).Count);
        // Two kiosks at 1000 each: 50000 becomes 48000.
        Assert.Contains("goldText \"$48000.00\"", run.Screen(B + "BRT_Window_Info"));
    }

    [Fact]
    public void AFullBuildingRefusesAWorkerWithoutCharging() {
        HostRun run = Play();
        run.Do("click " + B + "BRT_Window_BuildMenu/FoodKioskBtn", PlaceKiosk, "frames 2",
            "click " + Kiosk + "workers/showWorkerBtnsBtn", "click " + Kiosk + "workers/addWorkerBtn", "frames 2");
        // Gold and worker count are read after the first hire, so only the refused second hire is
        // measured.
        long gold = Bank.GetGoldAmount();
        int workers = workerManager.GetWorkerTotalAmount();
        run.Do("click " + Kiosk + "workers/showWorkerBtnsBtn", "click " + Kiosk + "workers/addWorkerBtn", "frames 2");
        // The kiosk still has one worker, so it has room for only one.
        Assert.Contains("workerText \"1\"", run.Screen(Kiosk + "workers"));
        Assert.Equal(gold, Bank.GetGoldAmount());
        Assert.Equal(workers, workerManager.GetWorkerTotalAmount());
    }
}

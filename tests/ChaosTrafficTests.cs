/*
 * Tests of chaos_traffic on the in-memory GTA world. The constructor clears the world and sends
 * console output, where UI.Notify prints, into a buffer. Each test builds vehicles and drivers,
 * writes the ini and creates the script, presses the hotkey to pick a mode, raises ticks, then
 * asserts on speeds, heights, pitches, driver fields and notes. Vehicles are added before the
 * script starts in every test, and the ini is always written before the script is constructed.
 */
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

// One class, so that the tests, which share the world and the ini file, never run in parallel.
public class ChaosTrafficTests
{
    /// <summary>
    /// Holds every note the script prints; tests clear its builder between phases so each assertion
    /// sees only new output.
    /// </summary>
    private readonly StringWriter notes = new StringWriter();

    public ChaosTrafficTests()
    {
        // xUnit makes a new instance per test, so this resets vehicles, the player and the camera
        // shaking before each one.
        World.Clear();
        System.Console.SetOut(notes);
    }

    // The host's part: the ini beside the game, then the script.
    private static chaos_traffic Start(string ini)
    {
        // The folder must exist before WriteAllText, which would otherwise throw; CreateDirectory
        // does nothing if it is already there.
        Directory.CreateDirectory(Path.Combine(Application.StartupPath, "scripts"));
        File.WriteAllText(Path.Combine(Application.StartupPath, "scripts", "chaos_traffic.ini"), ini);
        return new chaos_traffic();
    }

    private static chaos_traffic StartInMode(int mode)
    {
        // One press per mode step, so StartInMode(3) prints the notes for modes 1, 2 and 3 before
        // returning.
        chaos_traffic script = Start("chaos_key = H\n");
        for (int i = 0; i < mode; i++)
            script.PressKey(Keys.H);
        return script;
    }

    // A driverHealth below 0 leaves the driver's seat empty.
    private static Vehicle Add(string name, float height, float speed, int driverHealth)
    {
        Vehicle vehicle = World.CreateVehicle(name, new Vector3(10, 10, height));
        vehicle.Speed = speed;
        if (driverHealth >= 0)
        {
            new Ped { Health = driverHealth }.SetIntoVehicle(vehicle, VehicleSeat.Driver);
        }
        return vehicle;
    }

    private static void PlayerInCar()
    {
        // The car sits at the origin, where a ped on foot also stands; the speed 40 is the value
        // that mode 2 copies.
        Game.Player.Character.SetIntoVehicle(World.CreateVehicle("blista", new Vector3()), VehicleSeat.Driver);
        Game.Player.Character.CurrentVehicle.Speed = 40;
    }

    [Fact]
    public void HotkeyComesFromTheIniElseH()
    {
        // The key sits under a section, padded and lowercase, yet J must start mode 1 while H does
        // nothing.
        chaos_traffic script = Start("[keys]\n  chaos_key = j \n");
        script.PressKey(Keys.H);
        Assert.Equal("", notes.ToString());
        script.PressKey(Keys.J);
        Assert.StartsWith("Chaos Mode: 1", notes.ToString());

        notes.GetStringBuilder().Clear();
        Start("other = x\n").PressKey(Keys.H);
        Assert.StartsWith("Chaos Mode: 1", notes.ToString());

        notes.GetStringBuilder().Clear();
        // With the file gone the script must still fall back to H.
        File.Delete(Path.Combine(Application.StartupPath, "scripts", "chaos_traffic.ini"));
        new chaos_traffic().PressKey(Keys.H);
        Assert.StartsWith("Chaos Mode: 1", notes.ToString());
    }

    [Fact]
    public void HotkeyStepsModesThenOffAndOtherKeysDoNothing()
    {
        chaos_traffic script = Start("chaos_key = H\n");
        for (int i = 0; i < 5; i++)
        {
            script.PressKey(Keys.H);
            script.PressKey(Keys.K);
        }
        // Five H presses go through modes 1 to 4 and then off; the K presses add no lines, and the
        // last empty item comes from the final newline.
        Assert.Equal(new[] { "Chaos Mode: 1", "( no rules )", "Chaos Mode: 2", "( as fast as you )",
            "Chaos Mode: 3", "( speed up to 220 )", "Chaos Mode: 4", " WTF !!!!11eleven ", "Chaos OFF", "" },
            notes.ToString().Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
    }

    [Fact]
    public void Mode1RetasksDriversEvery151TicksAndRampsTheTrain()
    {
        Vehicle empty = Add("blista", 0, 3, -1);
        Vehicle car = Add("blista", 0, 10, 200);
        Vehicle train = Add("freight", 0, 12, 200);
        Ped driver = car.GetPedOnSeat(VehicleSeat.Driver);
        chaos_traffic script = StartInMode(1);

        // Nothing changes on the first 150 ticks; the 151st applies the driving settings checked
        // below.
        script.RaiseTicks(150);
        Assert.Null(driver.ActiveTask);
        Assert.Equal(0, car.MaxSpeed);

        script.RaiseTicks(1);
        Assert.Same(car, driver.CurrentVehicle);
        Assert.Equal("wander", driver.ActiveTask);
        Assert.Equal(new float[] { 50, 1, 1, 50, 50 },
            new[] { driver.WanderSpeed, driver.DriverAbility, driver.DriverAggressiveness, driver.CruiseSpeed, driver.MaxCruiseSpeed });
        Assert.True(driver.NoLongerNeeded);
        Assert.Equal(new float[] { 15000, 30, 0 }, new[] { car.MaxSpeed, car.EnginePowerMultiplier, car.EngineTorqueMultiplier });
        // A driverless car still gets the raised max speed.
        Assert.Equal(15000, empty.MaxSpeed);

        script.RaiseTicks(11);
        Assert.Equal(12.5, train.Speed, 3);
    }

    [Fact]
    public void Mode2GivesDrivenVehiclesThePlayersSpeed()
    {
        PlayerInCar();
        Vehicle car = Add("blista", 0, 10, 200);
        Vehicle heli = Add("buzzard", 80, 10, 200);
        Vehicle flyingCar = Add("blista", 5, 10, 200);
        Vehicle empty = Add("blista", 0, 3, -1);
        Vehicle dead = Add("blista", 0, 4, 0);
        chaos_traffic script = StartInMode(2);

        script.RaiseTicks(1);
        // Only the car on the ground and the helicopter take 40; the car at height 5, the empty
        // one and the one whose driver has health 0 keep their own speeds.
        Assert.Equal(new float[] { 40, 40, 10, 3, 4 }, new[] { car.Speed, heli.Speed, flyingCar.Speed, empty.Speed, dead.Speed });

        // This takes the player out of the car, after which mode 2 leaves other cars alone.
        Game.Player.Character.Task.ClearAllImmediately();
        car.Speed = 10;
        script.RaiseTicks(1);
        Assert.Equal(10, car.Speed);
    }

    [Fact]
    public void Mode3GroundsAndSpeedsUpVehiclesUnder137()
    {
        PlayerInCar();
        Vehicle heli = Add("buzzard", 80, 2, 200);
        Vehicle fast = Add("blista", 0, 137, 200);
        chaos_traffic script = StartInMode(3);

        script.RaiseTicks(3);
        // After three ticks the helicopter went from 2 to 8 and was put on the ground, while the
        // car at 137 kept its speed.
        Assert.Equal(8, heli.Speed);
        Assert.Equal(0, heli.Position.Z);
        Assert.Equal(137, fast.Speed);
    }

    [Fact]
    public void Mode4SpeedsUpPitchesHighVehiclesAndHealsDrivers()
    {
        Vehicle car = Add("blista", 0, 2, 200);
        Vehicle heli = Add("buzzard", 80, 10, 200);
        Add("blista", 0, 3, -1);
        chaos_traffic script = StartInMode(4);

        script.RaiseTicks(2);
        // Two ticks take the car from 2 to 8.2; it stays level while the high helicopter is
        // pitched to -90.
        Assert.Equal(8.2, car.Speed, 3);
        Assert.Equal(0, car.Rotation.X);
        Assert.Equal(-90, heli.Rotation.X);
        Assert.Equal(8000, car.GetPedOnSeat(VehicleSeat.Driver).Health);
        Assert.False(GameplayCamera.IsShaking);
    }
}

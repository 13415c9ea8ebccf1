// The host's part, as a short console program on the stand-in of stubs/: it makes the world that
// the game would have, creates chaos_traffic as the host does and reads standard input to its end,
// one line at a time. A key name presses and releases that key; a whole number runs that many
// ticks, then prints each vehicle.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;

public static class Program
{
    private static readonly List<KeyValuePair<string, Vehicle>> vehicles = new List<KeyValuePair<string, Vehicle>>();

    // A driverHealth below 0 leaves the driver's seat empty.
    private static Vehicle Add(string label, string name, Vector3 position, float speed, int driverHealth)
    {
        Vehicle vehicle = World.CreateVehicle(name, position);
        vehicle.Speed = speed;
        if (driverHealth >= 0)
        {
            Ped driver = new Ped();
            driver.Health = driverHealth;
            driver.SetIntoVehicle(vehicle, VehicleSeat.Driver);
        }
        vehicles.Add(new KeyValuePair<string, Vehicle>(label, vehicle));
        return vehicle;
    }

    public static void Main()
    {
        Game.Player.Character.SetIntoVehicle(Add("player's car", "blista", new Vector3(0, 0, 0), 30, -1), VehicleSeat.Driver);
        Add("car", "blista", new Vector3(20, 0, 0), 10, 200);
        Add("empty car", "blista", new Vector3(40, 0, 0), 3, -1);
        Add("dead driver's car", "blista", new Vector3(60, 0, 0), 4, 0);
        Add("train", "freight", new Vector3(0, 100, 0), 12, 200);
        Add("helicopter", "buzzard", new Vector3(0, -50, 80), 20, 200);
        Add("boat", "jetmax", new Vector3(100, 100, 0), 8, 200);
        Add("far car", "blista", new Vector3(300, 0, 0), 10, 200);

        chaos_traffic script = new chaos_traffic();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int ticks;
            if (int.TryParse(line, out ticks))
            {
                script.RaiseTicks(ticks);
                Print();
            }
            else if (line.Trim().Length > 0)
            {
                script.PressKey((Keys)Enum.Parse(typeof(Keys), line.Trim(), true));
            }
        }
    }

    private static void Print()
    {
        foreach (KeyValuePair<string, Vehicle> entry in vehicles)
        {
            Vehicle v = entry.Value;
            Ped d = v.GetPedOnSeat(VehicleSeat.Driver);
            string driver = !d.Exists ? "no driver" : string.Format(
                "driver: task {0} at {1}, ability {2}, aggressiveness {3}, cruise {4}/{5}, health {6}",
                d.ActiveTask ?? "none", d.WanderSpeed, d.DriverAbility, d.DriverAggressiveness, d.CruiseSpeed, d.MaxCruiseSpeed, d.Health);
            Console.WriteLine("  {0} ({1}): speed {2:0.##}, height {3}, pitch {4}, max speed {5}, power x{6}, torque x{7}; {8}",
                entry.Key, v.Model.Name, v.Speed, v.Position.Z, v.Rotation.X, v.MaxSpeed, v.EnginePowerMultiplier, v.EngineTorqueMultiplier, driver);
        }
        Console.WriteLine("  camera shaking: {0}", GameplayCamera.IsShaking);
    }
}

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
    private static readonly Dictionary<string, Vehicle> vehicles = new Dictionary<string, Vehicle>();

    // A driverHealth below 0 leaves the driver's seat empty.
    private static Vehicle Add(string label, string name, float x, float y, float z, float speed, int driverHealth)
    {
        Vehicle vehicle = vehicles[label] = World.CreateVehicle(name, new Vector3(x, y, z));
        vehicle.Speed = speed;
        if (driverHealth >= 0)
        {
            new Ped { Health = driverHealth }.SetIntoVehicle(vehicle, VehicleSeat.Driver);
        }
        return vehicle;
    }

    public static void Main()
    {
        Game.Player.Character.SetIntoVehicle(Add("player's car", "blista", 0, 0, 0, 30, -1), VehicleSeat.Driver);
        Add("car", "blista", 20, 0, 0, 10, 200);
        Add("empty car", "blista", 40, 0, 0, 3, -1);
        Add("dead driver's car", "blista", 60, 0, 0, 4, 0);
        Add("train", "freight", 0, 100, 0, 12, 200);
        Add("helicopter", "buzzard", 0, -50, 80, 20, 200);
        Add("boat", "jetmax", 100, 100, 0, 8, 200);
        Add("far car", "blista", 300, 0, 0, 10, 200);

        chaos_traffic script = new chaos_traffic();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int ticks;
            if (int.TryParse(line, out ticks))
            {
                script.RaiseTicks(ticks);
                foreach (KeyValuePair<string, Vehicle> entry in vehicles)
                {
                    Vehicle v = entry.Value;
                    Ped d = v.GetPedOnSeat(VehicleSeat.Driver);
                    Console.WriteLine("  {0}: speed {1:0.##}, height {2}, pitch {3}, max speed {4}, power x{5}, torque x{6}; " + (d.Exists
                        ? "driver: task {7} at {8}, ability {9}, aggressiveness {10}, cruise {11}/{12}, health {13}" : "no driver"),
                        entry.Key, v.Speed, v.Position.Z, v.Rotation.X, v.MaxSpeed, v.EnginePowerMultiplier, v.EngineTorqueMultiplier,
                        d.ActiveTask ?? "none", d.WanderSpeed, d.DriverAbility, d.DriverAggressiveness, d.CruiseSpeed, d.MaxCruiseSpeed, d.Health);
                }
                Console.WriteLine("  camera shaking: {0}", GameplayCamera.IsShaking);
            }
            else if (line.Trim().Length > 0)
            {
                script.PressKey((Keys)Enum.Parse(typeof(Keys), line.Trim(), true));
            }
        }
    }
}

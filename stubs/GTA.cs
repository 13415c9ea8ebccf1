// Stand-in for ScriptHookVDotNet v2 and the game, which neither run nor are served here.
// It holds the members that src/chaos_traffic.cs calls, doing the natives' work on a small
// world in memory, and what the host's part (example/ and tests/) needs to make that world
// and raise the script's events. Nothing moves by itself: speeds, rotations and healths are
// plain values that the script sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        // The host's part: that many frames.
        public void RaiseTicks(int count)
        {
            for (int i = 0; i < count; i++)
                Tick?.Invoke(this, EventArgs.Empty);
        }

        // The host's part: one press of a key, KeyDown then KeyUp.
        public void PressKey(Keys key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public static class UI
    {
        public static void Notify(string message)
        {
            Console.WriteLine(message);
        }
    }

    public static class GameplayCamera
    {
        public static bool IsShaking = true;

        public static void StopShaking()
        {
            IsShaking = false;
        }
    }

    public static class Game
    {
        public static Player Player = new Player();
    }

    public class Player
    {
        public readonly Ped Character = new Ped();
    }

    public static class World
    {
        private static readonly List<Vehicle> vehicles = new List<Vehicle>();

        // The host's part: an empty world, a new player on foot and the camera shaking.
        public static void Clear()
        {
            vehicles.Clear();
            Game.Player = new Player();
            GameplayCamera.IsShaking = true;
        }

        public static Vehicle CreateVehicle(string name, Vector3 position)
        {
            Vehicle vehicle = new Vehicle(new Model(name), position);
            vehicles.Add(vehicle);
            return vehicle;
        }

        // The vehicles within the radius of the ped, other than the one it sits in.
        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius)
        {
            Vector3 c = ped.Position;
            return vehicles.Where(v => v != ped.CurrentVehicle
                && (v.Position.X - c.X) * (v.Position.X - c.X) + (v.Position.Y - c.Y) * (v.Position.Y - c.Y)
                + (v.Position.Z - c.Z) * (v.Position.Z - c.Z) <= radius * radius).ToArray();
        }
    }

    public class Model
    {
        // The names that are not cars.
        private static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            { "freight", "train" }, { "buzzard", "heli" }, { "luxor", "plane" }, { "jetmax", "boat" },
        };

        private readonly string name;

        public Model(string name)
        {
            this.name = name.ToLowerInvariant();
        }

        // The model hash, as the IS_THIS_MODEL_A_* natives take it.
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        internal static string KindOf(int hash)
        {
            return kinds.Where(k => k.Key.GetHashCode() == hash).Select(k => k.Value).FirstOrDefault() ?? "car";
        }
    }

    public enum VehicleSeat
    {
        Driver = -1,
    }

    public class Vehicle
    {
        internal Ped driver;

        public readonly Model Model;
        public Vector3 Position;
        public Vector3 Rotation;
        public float Speed;
        public float MaxSpeed;
        public float EnginePowerMultiplier = 1;
        public float EngineTorqueMultiplier = 1;

        public Vehicle(Model model, Vector3 position)
        {
            Model = model;
            Position = position;
        }

        // The ground is at height 0 everywhere.
        public bool IsInAir => Position.Z > 0;
        public bool IsOnAllWheels => !IsInAir && Model.KindOf(Model.GetHashCode()) != "boat";

        // The driver's seat is the only one; empty, it gives a ped that stands for no one.
        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            return driver ?? new Ped(false);
        }

        public void PlaceOnGround()
        {
            Position.Z = 0;
        }
    }

    public class Ped
    {
        // False for the ped that stands for no one.
        public readonly bool Exists;

        public int Health;
        public int MaxHealth;
        public readonly Tasks Task;
        public Vehicle CurrentVehicle { get; private set; }

        // What the driving natives and MarkAsNoLongerNeeded leave on the ped.
        public string ActiveTask;
        public float WanderSpeed, DriverAbility, DriverAggressiveness, CruiseSpeed, MaxCruiseSpeed;
        public bool NoLongerNeeded;

        public Ped() : this(true)
        {
        }

        internal Ped(bool exists)
        {
            Exists = exists;
            Health = MaxHealth = exists ? 200 : 0;
            Task = new Tasks(this);
        }

        public bool IsAlive => Health > 0;

        // A ped on foot stands at the origin.
        public Vector3 Position => CurrentVehicle != null ? CurrentVehicle.Position : new Vector3();

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }

        public void MarkAsNoLongerNeeded()
        {
            NoLongerNeeded = true;
        }

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            LeaveVehicle();
            vehicle.driver = this;
            CurrentVehicle = vehicle;
        }

        internal void LeaveVehicle()
        {
            if (CurrentVehicle != null)
                CurrentVehicle.driver = null;
            CurrentVehicle = null;
        }
    }

    public class Tasks
    {
        private readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void ClearAllImmediately()
        {
            ped.ActiveTask = null;
            ped.LeaveVehicle();
        }
    }
}

namespace GTA.Native
{
    public enum Hash : ulong
    {
        IS_THIS_MODEL_A_TRAIN,
        IS_THIS_MODEL_A_HELI,
        IS_THIS_MODEL_A_PLANE,
        IS_THIS_MODEL_A_BOAT,
        GET_PED_IN_VEHICLE_SEAT,
        IS_VEHICLE_SEAT_FREE,
        SET_PED_INTO_VEHICLE,
        TASK_VEHICLE_DRIVE_WANDER,
        SET_DRIVER_ABILITY,
        SET_DRIVER_AGGRESSIVENESS,
        SET_DRIVE_TASK_CRUISE_SPEED,
        SET_DRIVE_TASK_MAX_CRUISE_SPEED,
    }

    public static class Function
    {
        public static T Call<T>(Hash hash, params object[] arguments)
        {
            return (T)Run(hash, arguments);
        }

        public static void Call(Hash hash, params object[] arguments)
        {
            Run(hash, arguments);
        }

        private static object Run(Hash hash, object[] a)
        {
            Ped ped = a[0] as Ped;
            switch (hash)
            {
                case Hash.IS_THIS_MODEL_A_TRAIN:
                    return Model.KindOf((int)a[0]) == "train";
                case Hash.IS_THIS_MODEL_A_HELI:
                    return Model.KindOf((int)a[0]) == "heli";
                case Hash.IS_THIS_MODEL_A_PLANE:
                    return Model.KindOf((int)a[0]) == "plane";
                case Hash.IS_THIS_MODEL_A_BOAT:
                    return Model.KindOf((int)a[0]) == "boat";
                case Hash.GET_PED_IN_VEHICLE_SEAT:
                    // An empty seat gives no ped.
                    return ((Vehicle)a[0]).driver;
                case Hash.IS_VEHICLE_SEAT_FREE:
                    return !((Vehicle)a[0]).GetPedOnSeat((VehicleSeat)(int)a[1]).Exists;
                case Hash.SET_PED_INTO_VEHICLE:
                    ped.SetIntoVehicle((Vehicle)a[1], (VehicleSeat)(int)a[2]);
                    break;
                case Hash.TASK_VEHICLE_DRIVE_WANDER:
                    ped.ActiveTask = "wander";
                    ped.WanderSpeed = (float)a[2];
                    break;
                case Hash.SET_DRIVER_ABILITY:
                    ped.DriverAbility = (float)a[1];
                    break;
                case Hash.SET_DRIVER_AGGRESSIVENESS:
                    ped.DriverAggressiveness = (float)a[1];
                    break;
                case Hash.SET_DRIVE_TASK_CRUISE_SPEED:
                    ped.CruiseSpeed = (float)a[1];
                    break;
                case Hash.SET_DRIVE_TASK_MAX_CRUISE_SPEED:
                    ped.MaxCruiseSpeed = (float)a[1];
                    break;
            }
            return null;
        }
    }
}

/*
 * A game script that, on each release of a configurable key, steps a mode counter through 0 to 4
 * and back to 0, and on every tick changes the vehicles within 250 units of the player according
 * to the active mode. The key is read once from an ini file in the scripts folder on a key press.
 * Modes 1 to 4 act only in onTick, which branches on chaos_mode. Mode 1 also keeps state across
 * ticks: a tracked train, its forced speed and a tick counter that spaces out driver re-tasking.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using System.IO;

public class chaos_traffic : Script {

    private bool key_load = false;
    /// <summary>
    /// The default toggle key is H; onKeyDown replaces it with the chaos_key entry from the ini
    /// file.
    /// </summary>
    private System.Windows.Forms.Keys chaos_key = (System.Windows.Forms.Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), "H", true);

    /// <summary>
    /// 0 leaves traffic alone; 1 to 4 select the matching block in onTick, and onKeyUp advances the
    /// value.
    /// </summary>
    private int chaos_mode = 0;

    private float train_speed = 0;

    private int cooldown = 0;

    private Vehicle train = null;

    Random random_i = new Random();

    public chaos_traffic()
    {
        this.Tick += onTick;
        this.KeyUp += onKeyUp;
        this.KeyDown += onKeyDown;
    }

    void onKeyDown(object sender, KeyEventArgs e)
    {
        // key_load becomes true only after a line containing '=' is read, so with a missing or
        // empty file the file is checked again on every key press.
        if (!key_load)
        {
            string mod_path = System.Windows.Forms.Application.StartupPath + "\\" + "scripts" + "\\" + "chaos_traffic.ini";

            // read all inizialisation files 
            string[] ini_read = System.IO.File.Exists(mod_path) ? System.IO.File.ReadAllLines(mod_path) : new string[0];
            string[] strLine_split = new string[2];

            char separator = '=';

            foreach (string strLine in ini_read)
            {
                // Splitting on '=' gives for example "chaos_key = F5" the parts "chaos_key " and "
                // F5", which the cleaning below turns into "chaos_key" and "F5"; any text after a
                // second '=' is ignored.
                strLine_split = strLine.Split(separator);

                if (strLine_split.Length < 2)
                    continue;

                // clean the values 
                strLine_split[0] = strLine_split[0].TrimStart(" ".ToCharArray());
                strLine_split[1] = strLine_split[1].TrimStart(" ".ToCharArray());

                // Removing every space, tab and line break means whitespace inside a name or value
                // is dropped too, not just at the ends.
                strLine_split[0] = strLine_split[0].Replace(" ", string.Empty);
                strLine_split[0] = strLine_split[0].Replace("\t", string.Empty);
                strLine_split[0] = strLine_split[0].Replace("\n", string.Empty);
                strLine_split[0] = strLine_split[0].Replace("\r", string.Empty);

                strLine_split[1] = strLine_split[1].Replace(" ", string.Empty);
                strLine_split[1] = strLine_split[1].Replace("\t", string.Empty);
                strLine_split[1] = strLine_split[1].Replace("\n", string.Empty);
                strLine_split[1] = strLine_split[1].Replace("\r", string.Empty);


                // chaos_key
                if (strLine_split[0] == "chaos_key")
                {
                    // Enum.Parse ignores case here, so "f5" also matches Keys.F5, while a name
                    // that is not a Keys member makes it throw.
                    chaos_key = (System.Windows.Forms.Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), strLine_split[1], true);
                }

                key_load = true;
            }
        }

    }

    public void onTick(object sender, EventArgs e)
    {
        // The scan runs every tick, even in mode 0, and every mode below works on this same array.
        Vehicle[] nearby = World.GetNearbyVehicles(Game.Player.Character, 250);


        // Chaos Mode - 1
        if (chaos_mode == 1)
        {
            // The tracked train gets train_speed as its speed every tick. train_speed grows by 0.05 per tick
            // only while it is under 125, so the value 250 set on a key press stays fixed until a
            // new train resets it.
            if (train != null)
            {
                train.Speed = train_speed;
                if (train_speed < 125)
                    train_speed += 0.05f;
            }

            // The drivers are re-tasked once every 151 ticks: cooldown counts 0..150 in the else
            // branch, then this branch runs and resets it.
            if (cooldown >= 150)
            {
                cooldown = 0;

                for (int i = 0; i < nearby.Length; i++)
                {
                    if (Function.Call<bool>(Hash.IS_THIS_MODEL_A_TRAIN, nearby[i].Model.GetHashCode()))
                    {
                        // The first train found seeds train_speed with its current speed, so its ramp
                        // starts from where it already was. Later trains replace the tracked one
                        // without resetting the speed.
                        if (train == null)
                            train_speed = nearby[i].Speed;

                        train = nearby[i];
                    }

                    // Seat index -1 is the driver seat, so only the driver is re-tasked; the
                    // vehicle changes after this block apply whether or not a driver is present.
                    Ped p = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, nearby[i], -1);
                    if (p != null)
                    {
                        // Clearing tasks first and seating the driver again lets the new wander
                        // task replace whatever the driver was doing.
                        p.Task.ClearAllImmediately();
                        Function.Call(Hash.SET_PED_INTO_VEHICLE, p, nearby[i], -1);
                        Function.Call(Hash.TASK_VEHICLE_DRIVE_WANDER, p, nearby[i], 50f, 262444);
                        Function.Call(Hash.SET_DRIVER_ABILITY, p, 1f);
                        Function.Call(Hash.SET_DRIVER_AGGRESSIVENESS, p, 1f);
                        Function.Call(Hash.SET_DRIVE_TASK_CRUISE_SPEED, p, 50f);
                        Function.Call(Hash.SET_DRIVE_TASK_MAX_CRUISE_SPEED, p, 50f);
                        p.MarkAsNoLongerNeeded();
                    }

                    nearby[i].MaxSpeed = 15000;
                    nearby[i].EnginePowerMultiplier = 30;
                    nearby[i].EngineTorqueMultiplier = 0;
                }

            }
            else
            {
                cooldown++;
                if (cooldown > 10000) cooldown = 0;
            }
        }
        // END code Mode - 1


        // Chaos Mode - 2
        if (chaos_mode == 2)
        {
            for (int i = 0; i < nearby.Length; i++)
            {
                // Because && binds tighter than ||, the !IsInAir test applies only to the boat
                // check: a vehicle qualifies if it is on all wheels, a helicopter, a plane, or a
                // boat not in the air, and it also needs a live ped in the driver seat.
                if ((nearby[i].Speed < 5400 && (nearby[i].IsOnAllWheels || Function.Call<bool>(Hash.IS_THIS_MODEL_A_HELI, nearby[i].Model.GetHashCode()) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_PLANE, nearby[i].Model.GetHashCode()) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_BOAT, nearby[i].Model.GetHashCode()) && !nearby[i].IsInAir)) && (nearby[i].GetPedOnSeat(VehicleSeat.Driver) != null && (!Function.Call<bool>(Hash.IS_VEHICLE_SEAT_FREE, nearby[i], -1)) && Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, nearby[i], -1).IsAlive))
                {
                    if ((Game.Player.Character.IsInVehicle()))
                    {
                        // Only the last assignment matters, so each qualifying vehicle ends the
                        // tick at exactly the speed of the player's vehicle, including zero when
                        // the player is stopped.
                        if (nearby[i].Speed < 5)
                            nearby[i].Speed = 5;

                        nearby[i].Speed = Game.Player.Character.CurrentVehicle.Speed;
                    }
                }
            }
        }
        // END code Mode - 2


        // Chaos Mode - 3
        if (chaos_mode == 3)
        {
            for (int i = 0; i < nearby.Length; i++)
            {
                // These nested ifs use the same test as mode 2 but cap the speed at 137, so a
                // vehicle is only pushed while it is still below that value.
                if (nearby[i].Speed < 137)
                if (nearby[i].IsOnAllWheels || Function.Call<bool>(Hash.IS_THIS_MODEL_A_HELI, nearby[i].Model.GetHashCode()) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_PLANE, nearby[i].Model.GetHashCode()) || Function.Call<bool>(Hash.IS_THIS_MODEL_A_BOAT, nearby[i].Model.GetHashCode()) && !nearby[i].IsInAir)
                if (nearby[i].GetPedOnSeat(VehicleSeat.Driver) != null && (!Function.Call<bool>(Hash.IS_VEHICLE_SEAT_FREE, nearby[i], -1)) && Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, nearby[i], -1).IsAlive)
                    {
                        if ((Game.Player.Character.IsInVehicle()))
                        {
                            // A qualifying vehicle at speed 3 is raised to 5, placed on the
                            // ground, then set to 6; at 60 ticks per second that adds about 60 per
                            // second until the cap at 137 stops it.
                            if (nearby[i].Speed < 5)
                                nearby[i].Speed = 5;

                                nearby[i].PlaceOnGround();
                                nearby[i].Speed = nearby[i].Speed + 1;
                        }
                    }
             }

        }
        // END code Mode - 3


        // Chaos Mode - 4
        if (chaos_mode == 4)
        {
            for (int i = 0; i < nearby.Length; i++)
            {
                // Mode 4 needs no driver and no wheel contact, so every vehicle under 5400 gains
                // 1.6 per tick after being raised to at least 5: a parked car goes 0, 5, 6.6, then
                // 8.2 on the next tick.
                if (nearby[i].Speed < 5400)
                {
                    if (nearby[i].Speed < 5)
                        nearby[i].Speed = 5;

                    // A vehicle more than 60 units above the player has its X rotation set to -90,
                    // keeping Y and Z.
                    if ((nearby[i].Position.Z - Game.Player.Character.Position.Z) > 60)
                    {
                        Vector3 _rot = nearby[i].Rotation;
                        nearby[i].Rotation = new Vector3(-90, _rot.Y, _rot.Z);
                    }

                    nearby[i].Speed = nearby[i].Speed + 1.6f;

                    Ped p = Function.Call<Ped>(Hash.GET_PED_IN_VEHICLE_SEAT, nearby[i], -1);

                    if (p != null)
                    {
                        // MaxHealth is set before Health so the value 8000 is not limited by a
                        // lower maximum.
                        p.MaxHealth = 8000;
                        p.Health = 8000;

                        p.MarkAsNoLongerNeeded();
                    }

                    // This is called once per vehicle under 5400, so the camera is stopped from
                    // shaking every tick while any such vehicle is nearby.
                    GameplayCamera.StopShaking();
                }
            }
        }
        // END code Mode - 4


    }



    void onKeyUp(object sender, KeyEventArgs e)
    {
        // Each release of the key moves one step through 0, 1, 2, 3, 4 and back to 0, with two
        // notifications per mode.
        if (e.KeyCode == chaos_key)
        {
            if (chaos_mode == 0)
            {
                chaos_mode = 1;
                // Entering any of modes 1 to 4 leaves train_speed at 250; the zero written just
                // before it in the later branches is overwritten at once.
                train_speed = 250;
                UI.Notify("Chaos Mode: 1");
                UI.Notify("( no rules )");
            }
            else if (chaos_mode == 1)
            {
                chaos_mode = 2;
                train_speed = 0;
                train_speed = 250;
                UI.Notify("Chaos Mode: 2");
                UI.Notify("( as fast as you )");
            }
            else if (chaos_mode == 2)
            {
                chaos_mode = 3;
                train_speed = 0;
                train_speed = 250;
                UI.Notify("Chaos Mode: 3");
                UI.Notify("( speed up to 220 )");
            }
            else if (chaos_mode == 3)
            {
                chaos_mode = 4;
                train_speed = 0;
                train_speed = 250;
                UI.Notify("Chaos Mode: 4");
                UI.Notify(" WTF !!!!11eleven ");
            }
            else
            {
                // Returning to 0 only stops the tick branches; speed limits, engine multipliers
                // and health already written to vehicles and peds stay as they are.
                chaos_mode = 0;
                UI.Notify("Chaos OFF");
            }
        }
    }

}

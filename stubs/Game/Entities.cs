/*
 * Stand-in for the game's entities, buffs, progression and vehicle parts that the mod uses. It is
 * not the game's code: the methods that the mod patches are declared here as virtual, and the
 * game's own per-frame work (player update, physics, pedalling) is not rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityClass
{
    public string entityClassName;
}

public class Entity
{
    public EntityClass EntityClass;
    public Entity AttachedToEntity;
    public Entity AttachedMainEntity;
}

public class EntityAlive : Entity
{
    public EntityBuffs Buffs = new EntityBuffs();
    public EntityStats Stats = new EntityStats();
    public bool Dead;

    public float Stamina
    {
        get { return Stats.Stamina.Value; }
    }

    public void AddStamina(float value)
    {
        Stats.Stamina.Value = Mathf.Clamp(Stats.Stamina.Value + value, 0f, Stats.Stamina.Max);
    }

    public bool IsDead()
    {
        return Dead;
    }
}

public class EntityStats
{
    public Stat Stamina = new Stat();
}

public class Stat
{
    public float Max = 100f;
    public float Value = 100f;
}

public class EntityPlayer : EntityAlive
{
    public Bag bag = new Bag();
    public Equipment equipment = new Equipment();
    public Progression Progression = new Progression();
}

public class EntityPlayerLocal : EntityPlayer
{
    public virtual void Update()
    {
    }
}

public class Equipment
{
    public ItemValue[] m_slots = new ItemValue[0];
}

public class Progression
{
    public Dictionary<string, ProgressionValue> Values = new Dictionary<string, ProgressionValue>();

    /// <summary>
    /// The progression of that name, or null when the player has none.
    /// </summary>
    public ProgressionValue GetProgressionValue(string name)
    {
        Values.TryGetValue(name, out ProgressionValue value);
        return value;
    }
}

public class ProgressionValue
{
    public int Level;
}

public class EntityBuffs
{
    /// <summary>
    /// Buff names that the game's data defines; AddBuff ignores any other name.
    /// </summary>
    public static readonly HashSet<string> Defined = new HashSet<string>();

    public readonly HashSet<string> Active = new HashSet<string>();
    public readonly Dictionary<string, float> CustomVars = new Dictionary<string, float>();

    public bool HasBuff(string name)
    {
        return Active.Contains(name);
    }

    public void AddBuff(string name, int instigatorId, bool netSync, bool fromBuff, float duration)
    {
        if (Defined.Contains(name)) Active.Add(name);
    }

    public void RemoveBuff(string name, int instigatorId, bool netSync)
    {
        Active.Remove(name);
    }

    public bool HasCustomVar(string name)
    {
        return CustomVars.ContainsKey(name);
    }

    public float GetCustomVar(string name)
    {
        CustomVars.TryGetValue(name, out float value);
        return value;
    }

    public void SetCustomVar(string name, float value, bool netSync)
    {
        CustomVars[name] = value;
    }
}

public class EntityVehicle : Entity
{
    public Vehicle vehicle;
    public Bag bag = new Bag();
    /// <summary>
    /// This body is a plain holder of a velocity. Nothing integrates or damps that velocity, so it
    /// keeps whatever the host or a patch last wrote. A Unity Rigidbody is a component whose
    /// velocity the physics step changes every fixed update.
    /// </summary>
    public Rigidbody vehicleRB = new Rigidbody();
    public bool hasDriver;
    public readonly List<string> SoundsPlayed = new List<string>();

    public Vehicle GetVehicle()
    {
        return vehicle;
    }

    /// <summary>
    /// Only the clip name is recorded, in call order, for the host to print; the other arguments
    /// are not read. The game would play the sound instead.
    /// </summary>
    public void PlayOneShot(string clipName, bool inHead, bool serverOnly, bool unique, object source, float volume)
    {
        SoundsPlayed.Add(clipName);
    }

    public virtual void PhysicsFixedUpdate()
    {
    }
}

public class Vehicle
{
    private readonly string name;
    public ItemValue itemValue;
    public EntityVehicle entity;
    public readonly Dictionary<string, VehiclePart> Parts = new Dictionary<string, VehiclePart>();

    public float EffectVelocityMaxPer = 1f;
    public float EffectMotorTorquePer = 1f;
    public float EffectFuelUsePer = 1f;
    public bool CurrentIsAccel;
    public float CurrentForwardVelocity;
    public float CurrentMotorTorquePercent;
    public bool IsTurbo;
    public bool CanTurbo = true;

    /// <summary>
    /// Joins the vehicle data to its entity, both ways.
    /// </summary>
    public Vehicle(string name, EntityVehicle entity)
    {
        this.name = name;
        this.entity = entity;
        entity.vehicle = this;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// The effect percentages of an undamaged vehicle.
    /// </summary>
    public virtual void CalcEffects()
    {
        EffectVelocityMaxPer = 1f;
        EffectMotorTorquePer = 1f;
        EffectFuelUsePer = 1f;
    }

    public VehiclePart FindPart(string partName)
    {
        Parts.TryGetValue(partName, out VehiclePart part);
        return part;
    }
}

public class VehiclePart
{
    public Vehicle vehicle;
}

public class VPEngine : VehiclePart
{
    public bool isRunning;
    public readonly HashSet<string> ActiveTransforms = new HashSet<string>();

    public void SetTransformActive(string transformName, bool active)
    {
        if (active) ActiveTransforms.Add(transformName);
        else ActiveTransforms.Remove(transformName);
    }

    /// <summary>
    /// An undamaged engine shows no damage particles.
    /// </summary>
    public virtual void ParticleEffectUpdate()
    {
        SetTransformActive("particleDamaged", false);
        SetTransformActive("particleBroken", false);
    }
}

public class VPPedals : VehiclePart
{
    public float staminaDrain;
    public float staminaDrainTurbo;

    public virtual void Update(float deltaTime)
    {
    }
}

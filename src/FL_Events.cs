using UnityEngine.EventSystems;

/// <summary>
/// The game's own events, sent with ExecuteEvents to the components of an object (or of the
/// nearest object above it) that implement the handler interface: each handler interface with the
/// event function that calls it.
/// </summary>
public static class FL_Events
{
	/// <summary>Told when it has been placed: by the level's generation, a spawner, a shooter or the console.</summary>
	public interface ISpawnHandler : IEventSystemHandler
	{
		void onSpawn(SpawnEventData data);
	}

	/// <summary>What a hack panel hacks: asked whether it can be hacked (it sets data.canHack) and told of a success.</summary>
	public interface IHackTarget : IEventSystemHandler
	{
		void canHack(HackEventData data);
		void onHackSuccess(HackEventData data);
	}

	/// <summary>Hears the sounds propagated to the AI.</summary>
	public interface IAudioHandler : IEventSystemHandler
	{
		void onAudioPlay(AudioEventData data);
		void onAudioStop(AudioEventData data);
		void onAudioUpdate(AudioEventData data);
	}

	/// <summary>Told that a poisoned shot hit it.</summary>
	public interface IPoisonHandler : IEventSystemHandler
	{
		void onPoison(PoisonEventData data);
	}

	/// <summary>Takes radiation from a zone, and radiation sources attached by radioactive shots.</summary>
	public interface IRadiationHandler : IEventSystemHandler
	{
		void onIrradiate(RadiationEventData data);
		void onRadiationSource(RadiationSourceEventData data);
	}

	/// <summary>Told that it has been scrambled (turned to the player's side) for a time.</summary>
	public interface IScrambleHandler : IEventSystemHandler
	{
		void onScramble(ScrambleEventData data);
	}

	/// <summary>Told that a pickup it listens to has been taken.</summary>
	public interface IPickupHandler : IEventSystemHandler
	{
		void onPickup(PickupEventData data);
	}

	public static readonly ExecuteEvents.EventFunction<ISpawnHandler> onSpawn = (handler, data) => handler.onSpawn((SpawnEventData)data);
	public static readonly ExecuteEvents.EventFunction<IPoisonHandler> onPoison = (handler, data) => handler.onPoison((PoisonEventData)data);
	public static readonly ExecuteEvents.EventFunction<IRadiationHandler> onIrradiate = (handler, data) => handler.onIrradiate((RadiationEventData)data);
	public static readonly ExecuteEvents.EventFunction<IRadiationHandler> onRadiationSource = (handler, data) => handler.onRadiationSource((RadiationSourceEventData)data);
	public static readonly ExecuteEvents.EventFunction<IScrambleHandler> onScramble = (handler, data) => handler.onScramble((ScrambleEventData)data);
	public static readonly ExecuteEvents.EventFunction<IPickupHandler> onPickup = (handler, data) => handler.onPickup((PickupEventData)data);
}

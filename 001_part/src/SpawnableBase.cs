/*
 * Declares the contract only: there are no fields and no method bodies, so a concrete subclass
 * must implement every member, and callers reach all behaviour through these signatures.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The hooks of a pooled, networked object that SpawnableObject implements: engine messages,
/// identity and health, player registration, state values, ownership, placement and damage.
/// </summary>
public abstract class SpawnableBase : IRecyclable
{
	public abstract void OnBuild();

	public abstract void Awake();

	public abstract void OnEnable();

	public abstract void OnDisable();

	public abstract void OnDestroy();

	public abstract void DoUpdate();

	public abstract void DoLateUpdate();

	public abstract void init();

	/// <summary>
	/// ClearRegistrationList and clearRegistrationList differ only in case. C# treats them as two
	/// separate members, so an implementation must supply both.
	/// </summary>
	public abstract void ClearRegistrationList();

	public abstract void updateStats(SpawnableData data);

	public abstract void OnNetworkAwake();

	public abstract void OnUpdate();

	public abstract void OnPlayerRegistrationCleared();

	public abstract void OnDrawGUI();

	public abstract int GetID();

	public abstract int GetHealth();

	public abstract int GetMaxHealth();

	public abstract string getOperableScriptName();

	public abstract void setState(int value);

	public abstract void registerPlayer(int playerID);

	/// <summary>
	/// The overloads of registerPlayer, getRegistrationList, getRegistrationCount and applyDamage
	/// are each separate abstract members, so every form needs its own implementation.
	/// </summary>
	public abstract void registerPlayer(int playerID, bool onlyRegisterIfAlive);

	public abstract void clearRegistrationList();

	public abstract void unregisterPlayer(int playerID);

	/// <summary>
	/// The result is an IEnumerator, so the delayed unregistration runs only as far as a caller
	/// steps it, for example as a Unity coroutine.
	/// </summary>
	public abstract IEnumerator unregisterPlayerDelayed(int playerID, float delay);

	public abstract int[] getRegistrationList();

	public abstract int[] getRegistrationList(int teamID);

	public abstract int getRegistrationCount();

	public abstract int getRegistrationCount(int teamID);

	public abstract void setValue(int index, int value);

	public abstract void addValue(int index);

	public abstract void subtractValue(int index);

	public abstract void setOwner(int playerID);

	public abstract void setPosition(Vector3 v);

	public abstract void setRotation(Quaternion q);

	public abstract void applyDamage(int aDamage);

	public abstract void applyDamage(int aDamage, int method);

	public abstract void destroyObject();
}

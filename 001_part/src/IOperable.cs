using UnityEngine;

/// <summary>
/// What a vehicle or turret does for the players in it. The behaviour sits beside an
/// OperableController, which calls it: OnInitialize once, OnActivate when a driver takes over,
/// OnEnter and OnExit as players take and leave seats, and every frame for each taken seat the
/// operator calls (the local player's seat) or updateNetworkOperator (another player's seat).
/// </summary>
public interface IOperable
{
	void OnInitialize();

	void OnActivate(OperableController o);

	void OnDeactivate();

	void OnEnter(OperableSeat seat, bool isMine);

	void OnExit(OperableSeat s, bool isMine, bool driverBail);

	bool allowExit(OperableSeat seat);

	void ejectPlayer();

	void fixedUpdateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot);

	void updateOperator(OperableSeat seat, bool isCameraPrimaryPosition, Vector3 targetPoint, bool isAutoPilot);

	void OnOperatorGUI(OperableSeat seat, bool isCameraPrimaryPosition);

	void updateNetworkOperator(OperableSeat seat, Vector3 targetPosition, Quaternion targetRotation, Vector3 velocity, bool isCameraPrimaryPosition, Vector3 targetPoint);

	bool OnSerializeOperable(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID);

	bool SerializeTurret(OperableController o, OperableSeat seat, BitSerializer stream, GameNetworkMessageInfo info, bool slowSync, int deltaID);

	void updateStats(OperableData data);

	void destroyLocally();

	void OnDestruct(Vector3 velocity);

	void OnVisibleChanged(bool visible);

	void OnVisibleUpdate();
}

using UnityEngine;

// The army squad's part of VehicleManager.
public partial class VehicleManager {
  // Army.roadOffset: soldiers keep 14 to the right of their heading.
  private const float armyRoadOffset = 14f;

  /// <summary>
  /// The squad's lane offset and yaw for a direction, as Vehicle.SetInitPositionOffset gives a car
  /// with Army's roadOffset. headingSign is the sign of the heading along the column's axis (+1
  /// for FRONT and RIGHT), so unit 0, laid 8 ahead along headingSign, leads the column.
  /// </summary>
  void GetArmyInitPositionOffset(int direction, out Vector3 offset, out float rotation, out int headingSign) {
    switch (direction) {
      case Direction.BACK:
        offset = new Vector3(-armyRoadOffset, 0f, 0f);
        rotation = 180f;
        headingSign = -1;
        break;
      case Direction.RIGHT:
        offset = new Vector3(0f, 0f, -armyRoadOffset);
        rotation = 90f;
        headingSign = 1;
        break;
      case Direction.FRONT:
        offset = new Vector3(armyRoadOffset, 0f, 0f);
        rotation = 0f;
        headingSign = 1;
        break;
      default:  // Direction.LEFT
        offset = new Vector3(0f, 0f, armyRoadOffset);
        rotation = 270f;
        headingSign = -1;
        break;
    }
  }
}

/*
 * Names four editing modes; Normal has value zero, so an unset EditingMode reads as Normal.
 */
namespace Alvatec.InfiniteRunway {
    public enum EditingMode {
        Normal,
        ShapeCreation,
        BuildingTexturing,
        BuildingEditing,
    }
}

// The namespace BattleRoyaleTycoon/FileSystem.cs imports; the Steam cloud calls themselves are in
// Steamworks_Cloud and Save_Load_Handler.
namespace CloudSave {
}

/*
 * Player roles stored as a byte, with Unknown as the zero value.
 */
namespace Bang.GameLogic.Roles
{
    public enum RoleType : byte
    {
        Unknown = 0,
        Sheriff = 1,
        Outlaw = 2,
        Renegade = 3,
        Deputy = 4
    }
}

public enum CanFirePotentials : sbyte
{
    CanFire,
    NoTorps,
    DeployPhase,
    NotDeployed,
    NoActionsLeft,
    NoTorps2,
    NotInWater
}

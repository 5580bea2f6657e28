/// <summary>
/// BatsCharacterMotor's request bits (see EMovementRequest) under the names Pig uses; ints, as
/// vSetMovementRequestFlags takes. The motor always applies the horizontal move and the minimum Z,
/// so UpdateHorizPosition needs no bit, and MinimumZ turns on wall blocking, which reports the
/// too-hard flick (result bit 2) that Pig's flick checks for.
/// </summary>
public static class MovementRequestFlags
{
    public const int GroundCollision        = (int)EMovementRequest.DetectGround;
    public const int UpdateHorizPosition    = 0;
    public const int MinimumZ               = (int)EMovementRequest.DetectWall;
}

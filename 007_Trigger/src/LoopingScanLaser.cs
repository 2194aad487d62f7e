/*
 * Adds no members, so it behaves exactly as the ScanLaserController it extends.
 */
using Trigger;

public class LoopingScanLaser : ScanLaserController
{
}

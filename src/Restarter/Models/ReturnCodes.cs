/*
 * Exit codes for Main: zero is success, positive values name the failing step, and -1 means
 * nothing set a result.
 */
namespace Restarter.Models;

public static class ReturnCodes
{
    public const int UnknownError           = -1;
    public const int Ok                     = 0;
    public const int InvalidArguments       = 1;
    public const int ErrorStoppingProcess   = 2;
    public const int ErrorStartingProcess   = 3;
}

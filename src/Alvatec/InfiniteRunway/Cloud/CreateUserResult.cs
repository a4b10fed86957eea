/*
 * Outcome of a user creation; Success is its only member and the default value.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public enum CreateUserResult
    {
        Success
    }
}

/*
 * None is an alias of Ok (0), so UserNotFound continues at 1. ToString on 0 may return either
 * name, so compare values rather than names.
 */
namespace Alvatec.InfiniteRunway {
	public enum ErrorCode {
        Ok=0,
        None=Ok,
        UserNotFound,
        MissingRequestParameters,
        InvalidToken,
        AuthProviderFailure,
        AccountAlreadyInUse,
        ExpiredToken,
        NetworkError,
        EndpointError,
        EndpointNotAuthorized,
        EndpointTimeout,
        NotSupported,
        InvalidInput,
        AccountSuspended,
        ServerNotFound,
        DataNotLoaded,
        AirportNotFound,
        ATCSessionNotFound
    }
}

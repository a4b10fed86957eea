namespace Alvatec.InfiniteRunway.Cloud
{
}

/*
 * Request for a list of users that adds a sort field, a sort direction and a filter string to
 * whatever RequestBase carries; all three are serialized under their property names.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class GetUsersRequest : RequestBase
    {
        private UserSorting _Sorting;
        [DataMember]
        public UserSorting Sorting
        {
            set {}
        }

        private SortingOrder _Order;
        [DataMember]
        public SortingOrder Order
        {
            set {}
        }

        private string _Filter;
        [DataMember]
        public string Filter
        {
            set {}
        }
    }
}

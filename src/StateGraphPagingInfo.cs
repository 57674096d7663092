/*
 * Holds paging settings for a state graph request, defaulting to pages of 25 items starting at
 * page number 0.
 */
using System.Runtime.Serialization;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    [DataContract]
    public sealed class StateGraphPagingInfo
    {
        private const int DefaultPageSize = 25;

        [DataMember(Name = "pageSize")]
        public int PageSize;

        [DataMember(Name = "pageNumber")]
        public int PageNumber;

        public StateGraphPagingInfo()
            : this(DefaultPageSize)
        {
        }

        /// <summary>
        /// Values are stored without checks, so a zero or negative size or page number passes
        /// through unchanged.
        /// </summary>
        public StateGraphPagingInfo(int pageSize, int pageNumber = 0)
        {
            PageSize = pageSize;
            PageNumber = pageNumber;
        }
    }
}

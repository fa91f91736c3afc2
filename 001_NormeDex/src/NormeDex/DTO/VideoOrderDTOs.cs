/*
 * Holds data shapes for video categories, a user's order on a category, the videos in a category,
 * a request to add an order and a paged video list request. Only the add-order request has logic,
 * which builds its transaction ID text from three payment fields.
 */
using System;

namespace NormeDex.DTO
{
    public class VideoCatDTO
    {
        public int VideoCatId { get; set; }
        public string CatTitle { get; set; } = "";
        public string CatPageText { get; set; } = "";
        public string CatThumImage { get; set; } = "";
        /// <summary>
        /// Each category has two prices, a general one and one for agents.
        /// </summary>
        public double Price { get; set; }
        public double AgentPrice { get; set; }
        public bool IsHide { get; set; }
        public int Duration { get; set; }
    }
    public class VideoOrderDTO
    {
        public int VideoCatId { get; set; } 
        public DateTime VideoOrderDate { get; set; }
        public int OrderDuration { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsHide { get; set; }
        public int ReDays { get; set; }
        public double  VideoCatPrice { get; set; } 
        public bool IsHasOrder { get; set; }
        public string TransactionID { get; set; } = "" ;
    }

    public class VideoDTO
    {
        public int VideoId { get; set; }
        public int VideoCatId { get; set; }
        public string VideoTitle { get; set; } = "";
        public string VideoPageText { get; set; } = "";
        public string VideoUrl { get; set; } = "";
        public string VideoThumImage { get; set; } = "";
        public DateTime PublishingDate { get; set; }
        public bool IsHide { get; set; }
        
        public bool IsAllowtoView { get; set; }
    }
    public class VideoOrderAddReqDTO
    {
        public int VideoCatId { get; set; }
        public int UserNameId { get; set; } 
        public DateTime VideoOrderDate { get; set; }
        public int OrderDuration { get; set; } 
        /// <summary>
        /// It has no setter and is rebuilt on every read, so it always matches the current
        /// payment_id, order_id and Trust.
        /// </summary>
        public string TransactionID
        { 
            get
            {
                return SetTid();
            }
        }

        string  SetTid()
        { 
            // For example, payment_id "p1", order_id "o2" and Trust "x" give "pid: p1, oid: o2 x "
            // with no comma before Trust and a trailing space.
            return $"pid: {payment_id}, oid: {order_id} {Trust} ";       
        }
        public string payment_id { get; set; } = "";
        public string order_id { get; set; } = "";
        public string Trust { get; set; } = "";
    }
    /// <summary>
    /// Adds a category filter to the inherited paging fields.
    /// </summary>
    public class VideoListReq : PageNumberBase
    {
       public int VideoCatId { get; set; }
    }
}

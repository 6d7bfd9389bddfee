/*
 * Holds one post row as a mutable object with no validation, each property backed by its own
 * private field. saathidata.insertPostData fills empty fields with defaults and writes every field
 * except Id and createdDate.
 */
using System;

namespace utils.entity
{

    public class UtilPost
    {
        private DateTime _postDate;
        private string _postedBy;
        private string _postUrl;
        private string _catagory;
        private string _group;
        private int _Id;
        private DateTime _createdDate;

        public DateTime postDate { get { return _postDate; } set { _postDate = value; } }

        public string postedBy { get { return _postedBy; } set { _postedBy = value; } }

        public string postUrl { get { return _postUrl; } set { _postUrl = value; } }

        public string catagory { get { return _catagory; } set { _catagory = value; } }

        public string group { get { return _group; } set { _group = value; } }

        /// <summary>
        /// Id and createdDate are not sent on insert, so they are only set when a caller assigns
        /// them.
        /// </summary>
        public int Id { get { return _Id; } set { _Id = value; } }

        public DateTime createdDate { get { return _createdDate; } set { _createdDate = value; } }

    }
}

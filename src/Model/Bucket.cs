/*
 * Plain data types that describe license buckets and their contents. A Bucket has a name, a
 * selection flag and lists of Product and License. A Product owns a list of License, and a License
 * carries its naming, units, dates, commuting, availability and issuing details. MyLicenseComparer
 * lets license sequences be compared or de-duplicated by name and issuing bucket.
 */
using System;
using System.Collections.Generic;



namespace SLMConfiguration.Model
{
    public class Bucket
    {
        private string _bucketName;
        private bool _selected;

        public string BucketName
        {
            get
            {
                return _bucketName;
            }
            set
            {
                _bucketName = value;
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }

        /// <summary>
        /// Products and Licenses have no initializer, so they stay null until assigned, unlike
        /// Product.Licenses, which starts empty.
        /// </summary>
        public List<Product> Products
        {
            get;
            set;
        }

        public List<License> Licenses
        {
            get;
            set;
        }
    
    }

    /// <summary>
    /// Two licenses are equal when both LicenseName and IssuingBucket match. The hash uses only the
    /// name, so equal licenses always hash alike. Licenses that differ only by bucket share a hash
    /// but still compare unequal.
    /// </summary>
    public class MyLicenseComparer : System.Collections.Generic.IEqualityComparer<License>
    {
        public bool Equals(License l1, License l2)
        {
            // Both arguments must be non-null, because their properties are read directly.
            if (l1.LicenseName == l2.LicenseName && l1.IssuingBucket == l2.IssuingBucket)
                return true;
            else
                return false;
        }

        public int GetHashCode(License l)
        {
            // LicenseName must not be null here, since calling GetHashCode on a null string
            // throws.
            return l.LicenseName.GetHashCode();
        }
    }



    public class License
    {
        /// <summary>
        /// A new License starts uncommuted and available, with zero commuter keys left.
        /// </summary>
        private int commuter_keys_left = 0;
        private bool isCommuted = false;
        private bool isAvailable = true;

        /// <summary>
        /// Only this constructor defaults UnitReqd to "1"; License(string) leaves it null.
        /// </summary>
        public License()
        {
            UnitReqd = "1";
        }


        public string LicenseName
        {
            get;
            set;
        }

        public int LicenseNumber
        {
            get;
            set;
        }

        
        public string UnitReqd
        {
            get;
            set;
        }

        public string MaxUnitAllowed
        {
            get;
            set;
        }

        public DateTime BirthDate
        {
            get;
            set;
        }

        public DateTime ExpiryDate
        {
            get;
            set;
        }

        public int CommutedKeys
        {
            get;
            set;
        }

        public int Commuter_keys_left
        {
            get { return commuter_keys_left; }
            set { commuter_keys_left = value; }
        }

        public bool IsCommuted
        {
            get { return isCommuted; }
            set { isCommuted = value; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }

        public Boolean? IsSelected
        {
            get;
            set;
        }

        public License(string licenseName)
        {
            LicenseName = licenseName;
        }

        public string IssuingServer
        {
            get;
            set;
        }

        public string IssuingBucket
        {
            get;
            set;
        }

        public string IssuingProduct { get; set; }

        public int TokenValue { get; set; }
    }

    public class Product
    {
        public string ProductName
        {
            get;
            set;
        }

        public List<License> Licenses
        {
            get { return _licenses; }
            set { _licenses = value; }
        }

        /// <summary>
        /// The field initializer runs for every constructor, so a new Product's Licenses is an
        /// empty list rather than null.
        /// </summary>
        private List<License> _licenses = new List<License>();

        public Product(string productName)
        {
            ProductName = productName;
        }
    }

}

/*
 * Holds fixed field Guids as static readonly values, so callers can pass them wherever a field is
 * looked up by ID, such as the after-property methods that take a field Guid.
 */
using System;

namespace ZALNEVIO.Labs.SharePoint.Extensions.Helper
{
    public static class SPListHelper
    {
        //Built in fields
        public static readonly Guid CreatedByFieldGuid = new Guid("{1df5e554-ec7e-46a6-901d-d85a3881cb18}");

        /// <summary>
        /// Being readonly rather than const, each Guid is built once when the type initializes.
        /// </summary>
        public static readonly Guid ModifiedByFieldGuid = new Guid("{d31655d1-1d5b-4511-95a1-7a09e9b75bf2}");

        public static readonly Guid TitleFieldGuid = new Guid("{fa564e0f-0c70-4ab9-b863-0177e6ddd247}");

        public static readonly Guid StartTimeFieldGuid = new Guid("{64cd368d-2f95-4bfc-a1f9-8d4324ecb007}");

        public static readonly Guid EndTimeFieldGuid = new Guid("{2684f9f2-54be-429f-ba06-76754fc056bf}"); 

        public static readonly Guid CategoryFieldGuid = new Guid("{6df9bd52-550e-4a30-bc31-a4366832a87d}");
    }
}

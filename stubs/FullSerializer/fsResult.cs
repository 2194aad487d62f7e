// Stands in for FullSerializer's fsResult: whether a serialization succeeded, and why not.
using System;

namespace FullSerializer
{
    public struct fsResult
    {
        public static readonly fsResult Success = new fsResult();

        string error;

        public static fsResult Fail(string error)
        {
            return new fsResult { error = error };
        }

        public bool Failed
        {
            get { return error != null; }
        }

        /// <summary>
        /// Throws when the serialization failed; this stand-in raises no warnings.
        /// </summary>
        public fsResult AssertSuccessWithoutWarnings()
        {
            if (Failed)
                throw new Exception(error);
            return this;
        }
    }
}

using System;
using System.Data;


namespace Infrastructure.HelperClasses
{
    public static class TypeExtension
    {
        /// <summary>
        /// Commutes the current instance to a DataRow through a delegate.
        /// </summary>
        /// <typeparam name="T">Type of instance</typeparam>
        /// <param name="t">Instance to be commuted</param>
        /// <param name="transformer">Transforming delegate</param>
        /// <remarks>
        /// Although this is a powerful mechanism, in a strong-type 
        /// transformation, it is easier to do a specific transformation
        /// due to readability issue.
        /// </remarks>
        public static DataRow ToDataRow<T>(this T t, Func<T, DataRow> transformer)
        {
            // The returned row is not added to any table here; attaching it is the caller's job.
            DataRow dr;
            DataTransformationUtil.Transform(t, out dr, transformer);
            return dr;
        }
    }
}

using System.Data.Common;

namespace RestAPI.Models
{
    public class JobOfferPdf
    {
        public int Id { get; set; }
        public byte[] File { get; set; }

        /// <summary>
        /// Expects column 0 to be the id and column 1 the file. Gives null when the reader has no row.
        /// </summary>
        public static JobOfferPdf Mapping(DbDataReader dataReader)
        {
            if (!dataReader.Read())
                return null;
            return new JobOfferPdf {Id = dataReader.GetInt32(0), File = (byte[]) dataReader[1]};
        }
    }
}

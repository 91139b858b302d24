using PelviRen.Models;

namespace PelviRen.Documents
{
    /// <summary>
    /// Steps of writing records into a document: open it, place the start cell, write each record,
    /// save it.
    /// </summary>
    interface IDocument
    {
        void setColumnRow(char column, int row);

        void Open();

        void CreateOneRecord(LANTELIN_RecordForExcel record);

        void Save(string path);
    }
}

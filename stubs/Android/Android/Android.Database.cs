// Stand-in for android.database.ICursor of Mono.Android, over rows held in memory.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int GetColumnIndex(string columnName);
        bool MoveToFirst();
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        void Close();
    }

    internal sealed class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] columns;
        private readonly List<object[]> rows = new List<object[]>();
        private int position = -1;

        internal MatrixCursor(params string[] columns)
        {
            this.columns = columns;
        }

        internal void AddRow(params object[] values)
        {
            rows.Add(values);
        }

        public int GetColumnIndex(string columnName)
        {
            return Array.IndexOf(columns, columnName);
        }

        public bool MoveToFirst()
        {
            position = 0;
            return rows.Count > 0;
        }

        public string GetString(int columnIndex)
        {
            // A null cell gives an empty string here, as Convert.ToString does, while Android's
            // MatrixCursor returns null.
            return Convert.ToString(rows[position][columnIndex]);
        }

        public int GetInt(int columnIndex)
        {
            return Convert.ToInt32(rows[position][columnIndex]);
        }

        public void Close()
        {
        }
    }
}

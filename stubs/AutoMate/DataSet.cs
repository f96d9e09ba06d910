// Stand-in for AutoMate's plug-in SDK: the dataset a step hands back to the task.
using System.Collections.Generic;

namespace AutoMate.Plugins.Types
{
    public class DataSet
    {
        public DataSet(params string[] columns)
        {
            Columns = columns;
            Rows = new List<object[]>();
        }

        public string[] Columns { get; private set; }

        public List<object[]> Rows { get; private set; }

        public object[] CreateRow(params object[] values)
        {
            return values;
        }
    }
}

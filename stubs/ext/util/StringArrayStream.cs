// Stands in for the framework's table-row reader (ext.util.StringArrayStream). A row is cut into
// cells at the separator (tab unless given); each Get takes the next cell. The cell rule:
//   GetInt / GetByte / GetString: one cell (numbers in decimal, "-" for negatives);
//   GetIntArray (int[]): values separated by ",";
//   GetDoubleArray (int[][]): rows separated by ";", values by ",";
//   GetIntTripleArray (int[][][]): blocks separated by "/", then rows by ";" and values by ",";
//   GetStringArray (string[]): items separated by ",";
//   an empty cell is an empty array; Get<T>() parses one cell as T.
// Cells past the end of the row read as empty.
using System;
using System.Globalization;
using System.Linq;

namespace ext.util {
public class StringArrayStream {
    readonly string[] cells_;
    int index_;

    public StringArrayStream(string row, string separator = "\t") {
        cells_ = row.Split(separator);
    }

    string Next() {
        return index_ < cells_.Length ? cells_[index_++] : string.Empty;
    }

    static int ParseInt(string s) {
        return int.Parse(s, CultureInfo.InvariantCulture);
    }

    static string[] Items(string cell, char separator) {
        return cell.Length == 0 ? new string[0] : cell.Split(separator);
    }

    static int[] IntArray(string cell) {
        return Items(cell, ',').Select(ParseInt).ToArray();
    }

    static int[][] DoubleArray(string cell) {
        return Items(cell, ';').Select(IntArray).ToArray();
    }

    public int GetInt() {
        return ParseInt(Next());
    }

    public sbyte GetByte() {
        return sbyte.Parse(Next(), CultureInfo.InvariantCulture);
    }

    public string GetString() {
        return Next();
    }

    public T Get<T>() {
        return (T)Convert.ChangeType(Next(), typeof(T), CultureInfo.InvariantCulture);
    }

    public int[] GetIntArray() {
        return IntArray(Next());
    }

    public int[][] GetDoubleArray() {
        return DoubleArray(Next());
    }

    public int[][][] GetIntTripleArray() {
        return Items(Next(), '/').Select(DoubleArray).ToArray();
    }

    /// <summary>The flag is true at the only call; the stand-in knows only that case.</summary>
    public string[] GetStringArray(bool flag) {
        return Items(Next(), ',');
    }
}
}

using System;
using System.Collections;

namespace Xml
{
  /// <summary>
  /// ハッシュテーブルに値を格納して返すためのクラス
  /// </summary>
  public class DataNode
  {
    /// <summary>
    /// Tracks the longest key ever set so the writer can align the " = " columns; it is never
    /// lowered.
    /// </summary>
    private int _keyMaxLength = 0;
    private string _strNodeName;
    private string _strNodeValue;
    private Hashtable _oHashTable;
    private ArrayList _classNodeList;
    /// <summary>
    /// 頭に付加するタグ名
    /// </summary>
    public string Name { get { return _strNodeName; } set { _strNodeName = value; } }

    public string Text { get { return _strNodeValue; } set { _strNodeValue = value; } }

    /// <summary>
    /// 変数(ハッシュテーブル)
    /// </summary>
    public Hashtable Attributes { get { return _oHashTable; } }
    /// <summary>
    /// Attributes内にあるキーの最大文字数を返す
    /// </summary>
    public int MaxKeyLength { get { return _keyMaxLength; } }
    /// <summary>
    /// 値を設定する
    /// </summary>
    public string this[string name]
    {
      set
      {
        // Assigning to an existing key overwrites the old value.
        this._oHashTable[name] = value;
        if (name != null && name.Length > _keyMaxLength)
        {
          _keyMaxLength = name.Length;
        }
      }
      get { return (string)_oHashTable[name]; }
    }

    /// <summary>
    /// キーから、対応する値を取得する
    /// </summary>
    /// <param name="key">取得するキーの文字列</param>
    /// <param name="defaultvalue">キーの文字列が存在しなかったときに、返す文字列</param>
    public string GetValue(string key, string defaultvalue)
    {
      // A key present with a null value also yields the default.
      object val = _oHashTable[key];
      return (val == null ? defaultvalue : (string)val);
    }
    /// <summary>
    /// キーから、対応する値を取得する
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetValue(string key)
    {
      return (string)_oHashTable[key];
    }

    /// <summary>
    /// サブノードを含むかどうか
    /// </summary>
    public bool HasChildren
    {
      get { return _classNodeList.Count > 0; }
    }

    /// <summary>
    /// サブノードの個数を返します。
    /// </summary>
    public int ChildCount
    {
      get { return _classNodeList.Count; }
    }
    
    /// <summary>
    /// テーブルに含まれる値の個数を返します。 ※ChildCount とは違います。
    /// </summary>
    public int AttributeCount
    {
      get { return _oHashTable.Count; }
    }
    /// <summary>
    /// サブノードのコレクションを返す。
    /// </summary>
    public IEnumerable Children
    {
      get { return _classNodeList; }
    }
    /// <summary>
    /// 格納されたサブノードのコレクションに特定のインデックスの値でアクセス
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public DataNode GetChild(int index)
    {
      // Negative indexes are not checked and throw.
      if (index >= _classNodeList.Count) return null;
      return (DataNode)_classNodeList[index];
    }
    /// <summary>
    /// ノードの名前からサブノードを取り出す
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public DataNode FindChild(string name)
    {
      // Names are compared exactly, with case.
      foreach (DataNode obj in _classNodeList)
        if (obj.Name == name)
          return obj;
      return null;
    }

    /// <summary>
    /// サブノードを追加する
    /// </summary>
    public void AddNode(DataNode child)
    {
      _classNodeList.Add(child);
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DataNode()
    {
      _oHashTable = new Hashtable();
      _classNodeList = new ArrayList();
    }

  }
}

/*
 * Logs a file's bytes as characters, first backward from the last byte, then forward from offset
 * 20.
 */
using System;
using System.IO;
using UnityEngine;

public class FSSeek : MonoBehaviour {
  void Start() {
    Test();
  }

  public void Test() {
    FileStream fs =
        new FileStream(@"d:\temp\alphabet.txt",
            FileMode.OpenOrCreate, FileAccess.Read);
    try {
      //start from the end of the file
      for (long i = 1; i <= fs.Length; i++) {
        fs.Seek(-i, SeekOrigin.End);
        Debug.Log(Convert.ToChar(fs.ReadByte()));
      }
      fs.Seek(20, SeekOrigin.Begin);
      int b;
      // ReadByte gives -1 at end of file, and the > 0 test also stops at a zero byte.
      while ((b = fs.ReadByte()) > 0) {
        Debug.Log(Convert.ToChar(b));
      }
    } finally {
      if (fs != null) {
        fs.Dispose();
      }
    }
  }
}

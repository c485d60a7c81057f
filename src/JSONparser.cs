/*
 * Declares two structs that each pair a function name with a parameter string (only PyFunc is
 * serializable), plus a four-step parse state enum.
 */
using System;

[Serializable]
public struct PyFunc
{
   public string func;
   public string param;
}

public struct PythonFunction
{
  public string function;
  public string param;
}


enum ParseState
{
  IDLE = 0,
  GOT_STA,
  GOT_LEN,
  GOT_PAYLOAD,
}

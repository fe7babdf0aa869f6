/*
 * Parses a pipe-delimited command string into a command name, an index and an optional payload,
 * and rebuilds it on demand. Equality and hashing use only the name and index, so commands
 * differing only in payload compare equal.
 */
using System;

public class OutCmd : IEquatable<OutCmd>
{
    public string CMD;
    public string Payload;
    public string Index;

    int cmdLength;

    public OutCmd(string cmd)
    {
        string[] chunks = cmd.Split('|');
        
        cmdLength = chunks.Length;
        
        if(cmdLength < 2) 
        {
            throw new ArgumentException("Wrong CMD Format");
        }
        
        CMD = chunks[0];
        Index = chunks[1];

        if(cmdLength > 2)
        {       
            // Fields after the second are rejoined with '|', so "A|1|x|y" gives payload "x|y".
            string[] payloadParts = new string[cmdLength-2];

            Array.Copy(chunks, 2, payloadParts, 0, payloadParts.Length);
            
            Payload = String.Join("|", payloadParts);
        }
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as OutCmd);
    }

    public bool Equals(OutCmd other)
    {
        if (other == null)
            return false;

        return CMD.Equals(other.CMD) && Index.Equals(other.Index);
    }

    public override int GetHashCode()
    {
        int cmdHash = CMD == null ? 0 : CMD.GetHashCode();
        int indexHash = Index == null ? 0 : Index.GetHashCode();
        return cmdHash ^ indexHash;
    }

    public override string ToString()
    {
        // The payload is written only when the parsed string had more than two fields, so "A|1"
        // rebuilds without a trailing pipe.
        if(cmdLength > 2)
        {
            return String.Join("|", new string[]{CMD, Index, Payload});
        }
        else
        {
            return String.Join("|", new string[]{CMD, Index});
        }
    }
}

using System;
using System.Runtime.InteropServices;
/// <summary>
/// Base for every request and reply; holds one buffer with a cursor that coders and decoders walk
/// in wire order.
/// </summary>
public class GameEngineMsgBase
{
    public ushort messageId;
    public ushort sessionId;
    public ushort errorId;
    /// <summary>
    /// Binary messages go out as base64 inside a JSON envelope, and JSON messages have the cookie
    /// spliced into their own text.
    /// </summary>
    public bool isBinaryMessage = true;
    
    public GameEngineMsgBase()
    {
    }
    
    protected string request;
    private Byte[] myData;
    private int currentIndex;
    /// <summary>
    /// Every binary request sends this value after the message id; it starts at 0 and nothing shown
    /// changes it.
    /// </summary>
    protected static ushort gameServerSessionID = 0;
    
    private Byte[] ConvertToMessageWithCookie(Byte[] binary_message, string gameServerCookie)
    {
        string msg_base64 = Convert.ToBase64String(binary_message);
        // Builds {"msg":"<base64>","c":"<cookie>"}; the cookie goes in without escaping, so it
        // must not contain quotes or backslashes.
        string json_msg = "{\"msg\":\"" 
            + msg_base64
            + "\",\"c\":\"" + gameServerCookie + "\"}";
        
        byte[] req_result = System.Text.Encoding.UTF8.GetBytes(json_msg);
        return req_result;
    }
    
    public Byte[] Code(string cookie)
    {
        if (isBinaryMessage) 
        {
            // Calls the parameterless overload that subclasses override, not this method.
            return ConvertToMessageWithCookie(Code(), cookie);
        }
        else
        {
            // JSON requests are built without a closing brace; the cookie and the brace are added
            // only here, and request is restored afterwards so the same object can be coded again
            // without a second cookie field.
            string orig_request = request;
            request += ",\"c\":\"" + cookie + "\"";
            request += "}";
            Byte[] result = Code();
            request = orig_request;
            return result;            
        }
    }
    
    /**
     * Init the decoding.
     **/
    protected void InitDecode(Byte[] data)
    {
        myData = data;
        currentIndex = 0;
        GetNextItem(out messageId);
        GetNextItem(out errorId);
        GetNextItem(out sessionId);
    }

    /**
     * Init the coding.
     *
     * @param size Buffer size in bytes.
     **/
    protected void InitCode(int size)
    {
        myData = new Byte[size];
        currentIndex = 0;
        SetNextItem(messageId);
        SetNextItem(gameServerSessionID);
    }

    /**
     * Get binary data.
     *
     * @return Binary data.
     **/
    protected Byte[] BinaryData()
    {
        return myData;
    }

    /**
     * Get next data member as uint32_t and move cursor forward 4 bytes.
     *
     * @param target Target data member.
     **/
    protected void GetNextItem(out uint target)
    {
        // BitConverter reads in machine order and toHostEndian swaps on little-endian machines, so
        // the four bytes are read as big-endian.
        target = this.toHostEndian(System.BitConverter.ToUInt32(myData, currentIndex));
        currentIndex += 4;
    }

    /// <summary>
    /// Skips one alignment byte the server puts between fields; the skip count must match the
    /// server layout, or every later field shifts.
    /// </summary>
    protected void IgnoreNextFreeByte()
    {
        currentIndex += 1;
    }
    
    /**
     * Get next data member as int32_t and move cursor forward 4 bytes.
     *
     * @param target Target data member.
     **/
    protected void GetNextItem(out int target)
    {
        target = this.toHostEndian(System.BitConverter.ToInt32(myData, currentIndex));
        currentIndex += 4;
    }

    /**
     * Get next data member as uint16_t and move cursor forward 2 bytes.
     *
     * @param target Target data member.
     **/
    protected void GetNextItem(out ushort target)
    {
        target = this.toHostEndian(System.BitConverter.ToUInt16(myData, currentIndex));
        currentIndex += 2;
    }

    /**
     * Get next data member as int16_t and move cursor forward 2 bytes.
     *
     * @param target Target data member.
    */
    protected void GetNextItem(out short target)
    {
        target = this.toHostEndian(System.BitConverter.ToInt16(myData, currentIndex));
        currentIndex += 2;
    }

    /**
     * Get next data member as uint8_t and move cursor forward 1 byte.
     *
     * @param target Target data member.
     **/
    protected void GetNextItem(out byte target)
    {
        // Single bytes need no byte-order conversion.
        target = myData[currentIndex];
        currentIndex += 1;
    }
    

        /**
     * Set next data member as uint16_t and move cursor forward 2 bytes.
     *
     * @param target Target data member.
     **/
    protected void SetNextItem(ushort val)
    {
        // The value is converted to big-endian and then laid out in machine order, so resp[0] is
        // the most significant byte on the wire.
        Byte[] resp = (Byte[])System.BitConverter.GetBytes(this.toNetworkEndian(val));
        myData[currentIndex++] = resp[0];
        myData[currentIndex++] = resp[1];
    }
    
    /**
     * Set next data member as uint8_t and move cursor forward 1 byte.
     *
     * @param target Target data member.
     **/
    protected void SetNextItem(byte val)
    {
        myData[currentIndex] = (byte)val;
        ++currentIndex;
    }

        /**
     * Set next data member as uint32_t and move cursor 4 bytes forward.
     *
     * @param target Target data member.
     **/
    protected void SetNextItem(uint val)
    {
        Byte[] resp = (Byte[])System.BitConverter.GetBytes(this.toNetworkEndian(val));
        myData[currentIndex++] = resp[0];
        myData[currentIndex++] = resp[1];
        myData[currentIndex++] = resp[2];
        myData[currentIndex++] = resp[3];
    }
    

    /**
     * 16 bit endian swap.
     *
     * @param number Source value.
     */
    protected UInt16 swapBytes(UInt16 number)
    {
        // For example 0x1234 becomes 0x3412.
        return (UInt16)(((number & 0xff) << 8) | ((number >> 8) & 0xff));
    }
    
    // Overload
    protected Int16 swapBytes(Int16 number)
    {
        return (Int16)(((number & 0xff) << 8) | ((number >> 8) & 0xff));
    }

    /**
     * 32 bit endian swap.
     *
     * @param number Source value.
     */
    protected UInt32 swapBytes(UInt32 number)
    {
        // Swaps each 16-bit half and exchanges the halves, so 0x11223344 becomes 0x44332211.
        return (UInt32)((this.swapBytes((UInt16)(number)) & 0xffffU) << 16) 
            | (this.swapBytes((UInt16)((number >> 16))) & 0xffffU);
    }
    
    // Overload
    protected Int32 swapBytes(Int32 number)
    {
        // Masking each half with 0xffff stops sign extension of the Int16 results from setting the
        // high bits.
        return (Int32)((this.swapBytes((Int16)number) & 0xffff) << 16) |
            (this.swapBytes((Int16)(number >> 16)) & 0xffff);
    }

    /**
     * Get byte value as is.
     *
     * @param val Byte value.
     * @return Same value.
     */
    protected byte toHostEndian(byte number)
    {
        return number;
    }
    
    // Overload
    protected sbyte toHostEndian(sbyte number)
    {
        return number;
    }

    /**
     * Swap byte order if architecture is little endian.
     *
     * @param number Source value.
     * @return Platform endian byte order.
     */
    protected UInt16 toHostEndian(UInt16 number)
    {
        bool isLittleEndian = System.BitConverter.IsLittleEndian;
        
        if (isLittleEndian)
        {           
            return this.swapBytes(number);
        }

        return number;
    }
    
    // Overload    
    protected Int16 toHostEndian(Int16 number)
    {
        bool isLittleEndian = System.BitConverter.IsLittleEndian;
        
        if (isLittleEndian)
        {           
            return this.swapBytes(number);
        }
        
        return number;
    }
    
    /**
     * Swap byte order if architecture is little endian.
     *
     * @param number Source value.
     * @return Platform endian byte order.
     */
    protected UInt32 toHostEndian(UInt32 number)
    {
        bool isLittleEndian = System.BitConverter.IsLittleEndian;

        if (isLittleEndian)
        {
            return this.swapBytes(number);
        }

        return number;
    }
    
    // Overload
    protected Int32 toHostEndian(Int32 number)
    {
        bool isLittleEndian = System.BitConverter.IsLittleEndian;

        if (isLittleEndian)
        {
            return this.swapBytes(number);
        }

        return number;
    }
    
    protected byte toNetworkEndian(byte number)
    {
        return number;
    }
    
    // Overload
    protected sbyte toNetworkEndian(sbyte number)
    {
        return number;
    }
    
    protected UInt16 toNetworkEndian(UInt16 number)
    {
        // Host and network conversions are the same swap, since a byte swap undoes itself.
        return this.toHostEndian(number);
    }
    
    // Overload
    protected Int16 toNetworkEndian(Int16 number)
    {
        return this.toHostEndian(number);
    }
    
    protected UInt32 toNetworkEndian(UInt32 number)
    {
        return this.toHostEndian(number);
    }
    
    // Overload
    protected Int32 toNetworkEndian(Int32 number)
    {
        return this.toHostEndian(number);
    }
    
    protected ushort Read_Uint16_From_BE(byte[] resp, ushort index)
    {
        // Reads big-endian at any offset without moving the cursor; index + 1 must be inside the
        // array.
        return (ushort)((resp[index] << 8) | resp[index + 1]);
    }
    
    /// <summary>
    /// Returns an empty payload unless a subclass overrides it.
    /// </summary>
    protected virtual Byte[] Code()
    {
        Byte[] resp = new Byte[0];
        return resp;
    }
    public virtual void Decode(byte[] resp)
    {
    }
    
    /// <summary>
    /// Copies a marshalable struct byte for byte in memory layout; no byte-order conversion is
    /// done, so callers must convert fields themselves.
    /// </summary>
    protected Byte[] CopyToArray(object str)
    {
        int size = Marshal.SizeOf(str);
        Byte[] arr = new Byte[size];

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(str, ptr, true);
        Marshal.Copy(ptr, arr, 0, size);
        Marshal.FreeHGlobal(ptr);
        return arr;
    }
    
    protected Byte[] CopyToArray(object str, byte[] data)
    {
        int size = Marshal.SizeOf(str);
        // The result is the struct bytes followed directly by data.
        Byte[] arr = new Byte[size + data.Length];

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(str, ptr, true);
        
        Marshal.Copy(ptr, arr, 0, size);
        Marshal.FreeHGlobal(ptr);
        
        for (int i = 0; i < data.Length;i++)
        {
            arr[i + size] = data[i];
        }
        
        return arr;
    }
    
    protected object CopyToStruct(object str, byte[] resp)
    {        
        // resp must hold at least SizeOf(str) bytes, or Marshal.Copy throws.
        int size = Marshal.SizeOf(str);
        
        IntPtr ptr = Marshal.AllocHGlobal(size);

        Marshal.Copy(resp, 0, ptr, size);

        // str is passed by value, so the caller must use the returned object.
        str = Marshal.PtrToStructure(ptr, str.GetType());
        Marshal.FreeHGlobal(ptr);

        return str;
    }

    protected object CopyToStruct(object str, byte[] resp, ushort startAt)
    {       
        int size = Marshal.SizeOf(str);
        
        IntPtr ptr = Marshal.AllocHGlobal(size);
        
        // startAt plus the struct size must fit within resp.
        Marshal.Copy(resp, startAt, ptr, size);
        
        str = Marshal.PtrToStructure(ptr, str.GetType());
        Marshal.FreeHGlobal(ptr);
        
        return str;
    }
    
    protected string ByteToString(byte val)
    {
        string result = val.ToString("X");
        if (result.Length < 2)
            result = "0" + result;
        return result;
    }
}

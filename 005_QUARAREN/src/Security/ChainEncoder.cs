/*
 * Encodes a byte array into a new array of the same length, using key material from a KeyCode and
 * a strength set by the inherited SecurityLevel. SetKeyCode must run before Encode. It builds
 * cBox, a key-dependent rotation of 0 to 255, and sBox, a key-shifted copy of a fixed table;
 * Encode only reads both. Encode walks the input once and picks one of 256 formulas for each byte.
 * Above Low the choice also depends on the previous input byte, and the formula may mix in nearby
 * input bytes through TryGetByte. For inputs over ten bytes, High and Medium then swap bytes with
 * partners chosen by ChangeCode.
 */
namespace QUARAREN.Security
{
    /// <summary>
    /// Each instance keeps its own keyCode, cBox and sBox. SetKeyCode writes them, and Encode only
    /// reads the tables while drawing more bytes from keyCode. Encode never resets keyCode. Any
    /// position KeyCode keeps between GetNextByte calls therefore carries over from SetKeyCode into
    /// the first Encode, and from one Encode call into the next. SecurityLevel is read in both
    /// places, so changing the level between building the tables and encoding would mix tables
    /// built for one level with formulas for another.
    /// </summary>
    public class ChainEncoder : SecurityEncoder
    {
        /// <summary>
        /// Source of every key byte. SetKeyCode draws two, four or six bytes (Low, Medium, High) to
        /// shape the tables. Encode draws at least one per input byte for the selector, plus any
        /// the chosen formula asks for. TryGetByte draws one whenever position 0 asks for an
        /// earlier neighbour. The swap pass draws GetNextChangeByte values. GetNextByte's result is
        /// assigned to a byte without a cast, so it is a byte, and sBox[keyCode.GetNextByte()] can
        /// never index outside the 256 entries.
        /// </summary>
        private KeyCode keyCode;
        /// <summary>
        /// Rotation table: SetKeyCode fills it so that cBox[x] is (x + k) mod 256 for one key byte
        /// k. A single lookup adds k, and the nested cBox[cBox[x]] used by many High formulas adds
        /// 2k. With k = 10, cBox[250] is 4 and cBox[cBox[250]] is 14. No two entries are equal, so
        /// a cBox lookup never maps two different indexes to the same value.
        /// </summary>
        private byte[] cBox;
        /// <summary>
        /// Substitution table: baseSBox with one key-dependent amount added to every entry modulo
        /// 256. The amount is the sum of one, three or five key bytes for Low, Medium and High.
        /// Adding the same constant to every entry keeps distinct entries distinct. sBox therefore
        /// has exactly as many different values as baseSBox, only shifted.
        /// </summary>
        private byte[] sBox;

        /// <summary>
        /// Fixed 256-entry starting table, so any byte value can index it. Nothing in this class
        /// writes to it; SetKeyCode works on a clone. As a field initializer it is assigned before
        /// the base constructor and the constructor body run, so SetKeyCode can already read it
        /// when the constructor calls it.
        /// </summary>
        private readonly byte[] baseSBox = new byte[] { 73, 1, 67, 110, 177, 99, 145, 14, 178, 153, 246, 41, 162, 31, 156, 81, 60, 130, 72, 214, 76, 53, 51, 252, 39, 210, 173, 106, 96, 212, 89, 204, 233, 46, 165, 191, 251, 219, 113, 206, 111, 254, 137, 144, 84, 129, 27, 12, 231, 98, 158, 203, 15, 228, 163, 196, 93, 63, 115, 121, 220, 86, 17, 58, 8, 221, 55, 169, 107, 126, 43, 79, 237, 136, 75, 49, 217, 176, 82, 224, 29, 236, 142, 7, 182, 135, 149, 148, 102, 5, 47, 18, 185, 253, 215, 166, 243, 65, 160, 44, 13, 48, 16, 189, 56, 202, 35, 157, 101, 128, 181, 68, 74, 131, 34, 112, 32, 70, 95, 155, 103, 247, 184, 151, 168, 205, 83, 61, 91, 226, 235, 6, 159, 154, 118, 216, 255, 188, 180, 132, 179, 161, 90, 218, 146, 192, 241, 69, 11, 87, 50, 245, 54, 116, 71, 171, 124, 64, 123, 174, 197, 222, 143, 20, 94, 198, 242, 175, 230, 21, 108, 200, 28, 244, 238, 225, 0, 40, 122, 150, 38, 195, 105, 140, 9, 109, 209, 127, 147, 19, 25, 23, 213, 141, 229, 120, 33, 234, 88, 194, 249, 183, 3, 52, 66, 187, 227, 207, 42, 62, 57, 152, 119, 85, 211, 26, 59, 170, 250, 190, 36, 167, 24, 45, 208, 186, 114, 78, 80, 240, 199, 92, 2, 22, 125, 172, 10, 139, 239, 30, 100, 193, 97, 232, 133, 164, 104, 37, 138, 134, 223, 4, 117, 248, 77, 201 };

        /// <summary>
        /// The base constructor runs first with securityLevel, and only then does the body call
        /// SetKeyCode, which reads SecurityLevel. Whatever the base does with the level is
        /// therefore in place before the table-building code branches on it.
        /// </summary>
        public ChainEncoder(byte[] passwordKey, byte[] additionalKey, SecurityLevel securityLevel)
            : base(securityLevel)
        {
            // Wraps both keys in a fresh KeyCode and builds cBox and sBox at once, so Encode can
            // be called straight after construction without a separate setup call.
            SetKeyCode(new KeyCode(passwordKey, additionalKey));
        }

        /// <summary>
        /// Replaces the key source and rebuilds both tables from it. Every loop runs over all 256
        /// indexes, so both tables cover the full byte range and any byte can index them safely.
        /// Key bytes are drawn in a fixed order: one for cBox, then one, three or five for sBox by
        /// level. That makes two, four or six GetNextByte calls before Encode draws anything.
        /// </summary>
        public void SetKeyCode(KeyCode keyCode)
        {
            // Stored before any byte is drawn, so the table keys and the bytes Encode later draws
            // come from this same KeyCode object and follow on from one another.
            this.keyCode = keyCode;
            // First draw: the rotation amount for cBox. The declaration as byte fixes the range of
            // the amount to 0 to 255.
            byte key = keyCode.GetNextByte();
            // A new array on every call, so no entry from an earlier key survives in cBox.
            cBox = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // The int sum i + key can reach 510; the cast keeps its low eight bits, which is
                // the same as reducing modulo 256. With key 10, entry 246 holds 0 and entry 255
                // holds 9, while entry 0 holds 10.
                cBox[i] = (byte)(i + key);
            }
            // Clone gives this instance a separate copy. Shifting baseSBox directly would make a
            // second SetKeyCode start from an already shifted table, and the shifts from
            // successive keys would pile up.
            sBox = (byte[])baseSBox.Clone();
            // Second draw: the first sBox shift, applied at every level including Low.
            key = keyCode.GetNextByte();
            for (int i = 0; i < 256; i++)
            {
                // Wraps like cBox: an entry of 250 plus a key byte of 20 becomes 14. The same
                // amount goes to every entry, so only the total of all shifts matters, not the
                // order in which they are added.
                sBox[i] = (byte)(sBox[i] + key);
            }
            // Medium and High take two more shifts here, and High two more beyond those. Each pass
            // adds one constant to all entries, so the end result is baseSBox plus the sum of the
            // drawn bytes modulo 256. For example, shifts of 200, 100 and 30 leave every entry 330
            // mod 256 = 74 higher than in baseSBox. The separate draws still count toward how many
            // GetNextByte calls happen before Encode starts.
            if (SecurityLevel != SecurityLevel.Low)
            {
                // Third draw, second sBox shift; Low never reaches this point and stops at two
                // draws.
                key = keyCode.GetNextByte();
                for (int i = 0; i < 256; i++)
                {
                    sBox[i] = (byte)(sBox[i] + key);
                }
                key = keyCode.GetNextByte();
                for (int i = 0; i < 256; i++)
                {
                    sBox[i] = (byte)(sBox[i] + key);
                }
                // Only High takes these two extra bytes. That brings sBox to five shifts and
                // SetKeyCode to six GetNextByte calls in all, against four for Medium.
                if (SecurityLevel == SecurityLevel.High)
                {
                    key = keyCode.GetNextByte();
                    for (int i = 0; i < 256; i++)
                    {
                        sBox[i] = (byte)(sBox[i] + key);
                    }
                    key = keyCode.GetNextByte();
                    for (int i = 0; i < 256; i++)
                    {
                        sBox[i] = (byte)(sBox[i] + key);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new array of the same length and only reads bytesToEncode, never writing to
        /// it. A null argument throws at the first Length access. An empty array returns a new
        /// empty array: neither loop runs, and the swap pass needs more than ten bytes. At High and
        /// Medium, each output byte depends on its own input byte, key bytes, the previous input
        /// byte through the selector, and possibly one input byte up to four places back. Those
        /// neighbours are read from the untouched input.
        /// </summary>
        public override byte[] Encode(byte[] bytesToEncode)
        {
            // Output buffer, filled with a copy first and then overwritten one position at a time
            // by the substitution loop.
            byte[] encodedbytes = new byte[bytesToEncode.Length];
            // Element-by-element copy, so encodedbytes and bytesToEncode are separate arrays.
            // TryGetByte keeps reading original neighbours from bytesToEncode while this array is
            // being rewritten.
            for (int i = 0; i < bytesToEncode.Length; i++)
            {
                encodedbytes[i] = bytesToEncode[i];
            }
            // Before the selector is built, this holds the previous position's original input
            // byte. It starts at 0, so at High and Medium the formula for position 0 is chosen by
            // its key byte alone.
            byte lastByte = 0;
            // Selector for the 256-way switch. Being a byte, each of its 256 possible values has a
            // matching case in every level's switch.
            byte rawCode;
            // One forward pass from the first byte to the last. The order matters: lastByte
            // carries each input byte forward to the next position's selector, and the GetNextByte
            // calls happen in this sequence.
            for (int i = 0; i < encodedbytes.Length; i++)
            {
                // Read again on every byte. A SecurityLevel value other than High, Medium or Low
                // matches none of these cases and leaves the copied byte unchanged.
                switch (SecurityLevel)
                {
                    // High draws one key byte for the selector, further key bytes inside the
                    // chosen formula, one more from TryGetByte when position 0 asks for a
                    // neighbour, and then applies two sBox passes to the result.
                    case SecurityLevel.High:
                        // Computed before lastByte moves on, so it mixes a fresh key byte with the
                        // previous position's input byte. If position 3 held 65 and the key byte
                        // is 200, position 4 gets (200 + 65) mod 256 = 9 here. Swapping this line
                        // with the next would make the selector depend on the current byte
                        // instead.
                        rawCode = (byte)(keyCode.GetNextByte() + lastByte);
                        // encodedbytes[i] has not been overwritten yet, so this is the original
                        // input byte. It is the value the case formula transforms now and the
                        // chaining input for the next position's selector.
                        lastByte = encodedbytes[i];
                        // At High the selector passes through sBox twice before a case is chosen,
                        // so which formula runs depends on the key-shifted table as well as on
                        // rawCode. The 256 cases below cover every value.
                        switch (sBox[sBox[rawCode]])
                        {
                            case 0:
                                // C# evaluates operands left to right. The first GetNextByte is
                                // drawn and subtracted before TryGetByte looks two places back;
                                // the second, used as an sBox index, is drawn after it.
                                // Subtracting 66 is the same as adding 190 modulo 256. The
                                // neighbour comes from bytesToEncode, so it is the original byte
                                // even though that slot of encodedbytes was already rewritten.
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte() - 66 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 1:
                                // Nested cBox adds the rotation amount twice. With rotation 10 and
                                // an inner value of 250, cBox[250] is 4 and cBox[4] is 14. The
                                // fixed lookups sBox[253] and sBox[16] act as constants for as
                                // long as the tables stand, since sBox changes only in SetKeyCode.
                                // The neighbour is the previous input byte, the same one that fed
                                // the selector.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[253] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[16] + keyCode.GetNextByte())]];
                                break;
                            case 2:
                                // The neighbour three places back is added raw, not through sBox.
                                // At position 1 the requested index is -2, so TryGetByte returns
                                // bytesToEncode[0]. At position 3 the index is 0, which TryGetByte
                                // also treats as out of range, answering with bytesToEncode[2].
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[57] + TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 3:
                                // 244 plus sBox[216] is a fixed offset for a given key. With
                                // lastByte 20 and the other three terms cancelling, the sum is
                                // 264, which the cast turns into 8 before the two cBox rotations.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 244 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[216] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 4:
                                // The two literals combine to +22. With lastByte 200, a neighbour
                                // of 50 and a key byte of 30, the sum is 302, cast to 46. cBox[46]
                                // is then 46 plus the rotation amount, modulo 256.
                                encodedbytes[i] = cBox[(byte)(lastByte - 117 + TryGetByte(i, (i - 4), bytesToEncode) + 139 + keyCode.GetNextByte())];
                                break;
                            case 5:
                                // Small lastByte values wrap below zero. With lastByte 10 and two
                                // equal sBox terms, the sum is -9, which the cast turns into 247
                                // in the default unchecked context, before the double rotation.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 19 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 6:
                                // Two key draws in one expression, both used as sBox indexes: the
                                // first is drawn before TryGetByte and added, the second after it
                                // and subtracted. At position 0, TryGetByte makes a third draw
                                // between them, so this case draws four key bytes there in all,
                                // counting the selector.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - sBox[2] - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 7:
                                // The literals 224 and 103 add up to 327, which is 71 modulo 256.
                                // The case therefore behaves like adding 71 to lastByte before
                                // subtracting the sBox term and adding the key byte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 224 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + 103 + keyCode.GetNextByte())]];
                                break;
                            case 8:
                                // Subtracting 109 equals adding 147 modulo 256. The neighbour two
                                // places back enters through sBox, and so does the key byte, so
                                // neither adds linearly to lastByte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 109 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 9:
                                // Subtracting 242 is the same as adding 14. With lastByte 5 and
                                // the neighbour and sBox terms cancelling, the sum is -237, which
                                // the cast makes 19, the same as 5 + 14.
                                encodedbytes[i] = cBox[(byte)(lastByte - 242 + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 10:
                                // Reaches four places back through sBox. At positions 1 to 4 the
                                // index i - 4 is zero or less, so TryGetByte returns the previous
                                // input byte instead; at position 0 it draws a key byte.
                                encodedbytes[i] = cBox[(byte)(lastByte + 219 - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 11:
                                // Adds two sBox lookups and subtracts a third taken at a
                                // key-chosen index; sBox[106] is a constant of the current key,
                                // not of the fixed table.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[106] + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 12:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[72] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 13:
                                // Everything after lastByte is added: a key-dependent constant,
                                // sBox of the byte four back and a raw key byte. For fixed other
                                // terms, the output before the cBox and final sBox steps rises one
                                // for one with lastByte.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[53] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 14:
                                // Subtracting 42 equals adding 214. The sBox-wrapped draw is taken
                                // before TryGetByte and the plain subtracted draw after it, so at
                                // position 0 the draw order is key, neighbour key, key.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - 42 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 15:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[150] + TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 16:
                                // Subtracts the raw byte four places back. Position 4 computes
                                // index 0 and therefore receives bytesToEncode[3], the same as
                                // positions 1 to 3 receive their previous byte; position 0 draws a
                                // key byte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 187 - TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 17:
                                encodedbytes[i] = cBox[(byte)(lastByte + 131 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 18:
                                // Two fixed sBox entries are subtracted, so only their sum modulo
                                // 256 affects the result. The raw neighbour four back and a raw
                                // key byte are added.
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[73] + TryGetByte(i, (i - 4), bytesToEncode) - sBox[204] + keyCode.GetNextByte())];
                                break;
                            case 19:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 230 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 20:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[240] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 21:
                                // sBox[26] and 201 are added and the raw previous byte subtracted.
                                // For fixed lastByte and key, a rise of 1 in the previous byte
                                // lowers the index by 1.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[26] - TryGetByte(i, (i - 1), bytesToEncode) + 201 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 22:
                                // The only double-rotation case in this stretch that adds sBox[66]
                                // and subtracts sBox[41]; both are fixed for the life of the
                                // tables, so their difference works as one constant.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[66] + TryGetByte(i, (i - 4), bytesToEncode) - sBox[41] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 23:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[5] - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[159] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 24:
                                // With lastByte 0, a neighbour of 100 and an sBox term of 0, the
                                // sum is -62, which becomes 194 after the cast. Small lastByte
                                // values with large neighbours routinely land in the upper half of
                                // the table this way.
                                encodedbytes[i] = cBox[(byte)(lastByte + 38 - TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 25:
                                // Subtracting 239 equals adding 17. Both sBox terms make the index
                                // depend nonlinearly on the byte two back and on the key byte.
                                encodedbytes[i] = cBox[(byte)(lastByte - 239 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 26:
                                // 86 and 223 add up to 309, which leaves 53 after wrapping. The
                                // key byte is subtracted last, so the index falls one for each
                                // unit of the key byte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 86 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + 223 - keyCode.GetNextByte())]];
                                break;
                            case 27:
                                // Both key draws are added, so swapping them would not change the
                                // sum. Their order still decides which one comes before
                                // TryGetByte's own draw at position 0. Subtracting 160 is the same
                                // as adding 96.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - 160 + TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 28:
                                // Mixes a fixed sBox entry, the raw byte three back, a literal 118
                                // and a subtracted key byte. Only the key byte and the neighbour
                                // change from position to position for a given lastByte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[6] + TryGetByte(i, (i - 3), bytesToEncode) + 118 - keyCode.GetNextByte())]];
                                break;
                            case 29:
                                // Two sBox-wrapped key draws surround TryGetByte, and every term
                                // is added, together with 101. Because the draws pass through
                                // sBox, their effect is not a plain sum of key bytes.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + 101 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 30:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 72 + TryGetByte(i, (i - 1), bytesToEncode) - sBox[78] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 31:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[53] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 32:
                                // The first key byte is subtracted and the second added, so the
                                // pair cancels only when the two draws return the same value.
                                // sBox[64] is a fixed offset.
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte() - sBox[64] + TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 33:
                                // Subtracting 197 equals adding 59. A raw key byte is added before
                                // the neighbour is read and an sBox-wrapped one subtracted after.
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - 197 + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 34:
                                // 246 is the same as subtracting 10. Two sBox-wrapped draws with
                                // opposite signs frame the raw byte three back.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + 246 + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 35:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[15] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + 116 - keyCode.GetNextByte())]];
                                break;
                            case 36:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[60] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 37:
                                // Subtracting 135 equals adding 121. Both raw key draws are added,
                                // and the byte three back is subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - 135 - TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 38:
                                // Uses no sBox term at all: lastByte, 27, the raw byte four back
                                // and a key byte. Before the cBox and final sBox steps, the output
                                // is a plain additive shift of lastByte for fixed other terms.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 27 - TryGetByte(i, (i - 4), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 39:
                                encodedbytes[i] = cBox[(byte)(lastByte - 74 - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 40:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[13] - TryGetByte(i, (i - 1), bytesToEncode) + sBox[137] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 41:
                                // The first draw is added raw, the second through sBox, with
                                // sBox[207] subtracted and sBox of the previous byte added. At
                                // position 1 the previous byte is bytesToEncode[0].
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[207] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 42:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[223] + TryGetByte(i, (i - 1), bytesToEncode) - 88 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 43:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[42] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 44:
                                // Both key draws are added raw, with sBox[18] and the raw byte
                                // four back. At position 0 the draws run key, neighbour (itself a
                                // key draw), key.
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[18] + TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 45:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - 237 - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 46:
                                // Subtracting 253 equals adding 3. sBox[183] is subtracted as a
                                // constant, and sBox of the byte three back is added.
                                encodedbytes[i] = cBox[(byte)(lastByte - 253 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[183] + keyCode.GetNextByte())];
                                break;
                            case 47:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 69 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[200] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 48:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + sBox[90] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 49:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[11] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 50:
                                // Every term but lastByte is subtracted. With lastByte 100 and
                                // sBox terms of 30 and 40, the sum is 100 - 47 - 30 - 40 = -17,
                                // which the cast makes 239.
                                encodedbytes[i] = cBox[(byte)(lastByte - 47 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 51:
                                // The previous input byte is added raw. For every position but 0,
                                // TryGetByte with offset 1 returns bytesToEncode[i - 1], the same
                                // byte that went into the selector.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 46 + TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 52:
                                // 69 minus 224 is -155, which is +101 modulo 256, so the fixed
                                // part of the sum is 101 plus sBox of the byte four back.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 69 + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - 224 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 53:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[181] + TryGetByte(i, (i - 4), bytesToEncode) + 205 + keyCode.GetNextByte())];
                                break;
                            case 54:
                                encodedbytes[i] = cBox[(byte)(lastByte - 101 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[163] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 55:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[48] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 56:
                                encodedbytes[i] = cBox[(byte)(lastByte - 119 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 57:
                                encodedbytes[i] = cBox[(byte)(lastByte + 149 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[221] - keyCode.GetNextByte())];
                                break;
                            case 58:
                                // All terms after lastByte are subtracted, including the fixed
                                // sBox[234], so the index moves down as the neighbour's sBox value
                                // or the key byte grows.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[234] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 59:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[221] - TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 60:
                                // Every term is subtracted. With lastByte 10, a neighbour of 20
                                // and an sBox term of 30, the sum is 10 - 156 - 20 - 30 = -196,
                                // which the cast makes 60 before the double rotation.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 156 - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 61:
                                // 166 plus sBox of the previous byte, minus a raw key byte. At
                                // position 0 the previous-byte lookup draws a key byte of its own
                                // before the subtracted one.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 166 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 62:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[139] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 63:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[140] + TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 64:
                                encodedbytes[i] = cBox[(byte)(lastByte + 121 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 65:
                                encodedbytes[i] = cBox[(byte)(lastByte + 14 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 66:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[237] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 67:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[18] + TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 68:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - 71 + TryGetByte(i, (i - 2), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 69:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[171] + TryGetByte(i, (i - 3), bytesToEncode) - 213 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 70:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 163 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 71:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[81] - TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 72:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 124 - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 73:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - sBox[169] - TryGetByte(i, (i - 1), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 74:
                                // A raw key byte is added, 6 added, and two sBox terms subtracted.
                                // The draw order at position 0 is key, neighbour key, key.
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() + 6 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 75:
                                // The sBox-wrapped draw is subtracted before the neighbour is
                                // read, and the raw draw is added after it. 208 subtracted equals
                                // 48 added.
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - 208 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 76:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[112] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + 223 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 77:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[113] + TryGetByte(i, (i - 4), bytesToEncode) + sBox[232] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 78:
                                encodedbytes[i] = cBox[(byte)(lastByte + 188 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[64] - keyCode.GetNextByte())];
                                break;
                            case 79:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[180] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 80:
                                // Subtracting 134 equals adding 122. The raw byte four back is
                                // subtracted and an sBox-wrapped key byte added before the double
                                // rotation.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 134 - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 81:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - 49 + TryGetByte(i, (i - 4), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 82:
                                // 242 is the same as subtracting 14. Everything else is
                                // subtracted, so this index shrinks as the byte three back or the
                                // key byte grows.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 242 - TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 83:
                                // A single small literal, -6, together with two subtracted terms.
                                // lastByte 3 with both subtracted terms 0 gives -3, cast to 253.
                                encodedbytes[i] = cBox[(byte)(lastByte - 6 - TryGetByte(i, (i - 4), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 84:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[5] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 85:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[76] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - 204 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 86:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + sBox[30] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 87:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[221] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 88:
                                // 83, the raw previous byte and a raw key byte are all added. For
                                // a fixed previous byte and key, the index rises one for one with
                                // lastByte.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 83 + TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 89:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[192] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 90:
                                encodedbytes[i] = cBox[(byte)(lastByte - 88 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[190] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 91:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[126] + TryGetByte(i, (i - 1), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 92:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[82] - TryGetByte(i, (i - 3), bytesToEncode) + sBox[139] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 93:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[158] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 94:
                                // The sBox-wrapped draw is subtracted first and the raw one
                                // subtracted last, with 175 added and the byte two back
                                // subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + 175 - TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 95:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 244 - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 96:
                                // The two key draws have opposite signs, so the index is lastByte
                                // - 183 - neighbour plus the difference of two successive draws.
                                // Subtracting 183 equals adding 73.
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte() - 183 - TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 97:
                                encodedbytes[i] = cBox[(byte)(lastByte - 43 + TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 98:
                                // The literals -186 and -181 total -367, which is +145 modulo 256
                                // (-367 + 512). The sBox term and the key byte are then subtracted
                                // from that.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 186 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - 181 - keyCode.GetNextByte())]];
                                break;
                            case 99:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[196] + TryGetByte(i, (i - 1), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 100:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[128] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 101:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + 163 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 102:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 130 - TryGetByte(i, (i - 2), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 103:
                                // The first draw is subtracted and the second added, with 184 and
                                // the raw byte three back added. At position 0 the neighbour's own
                                // draw sits between the two.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - keyCode.GetNextByte() + 184 + TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 104:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[249] + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 105:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[67] - TryGetByte(i, (i - 2), bytesToEncode) + sBox[35] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 106:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 63 + TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 107:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte() + 204 + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 108:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[210] - TryGetByte(i, (i - 2), bytesToEncode) + sBox[148] + keyCode.GetNextByte())]];
                                break;
                            case 109:
                                // 252 is the same as subtracting 4. sBox of the byte three back
                                // and sBox of a key byte are added.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 252 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 110:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - 116 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 111:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + 105 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 112:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 65 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[247] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 113:
                                encodedbytes[i] = cBox[(byte)(lastByte + 83 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 114:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[182] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 115:
                                // 241 is the same as subtracting 15. The raw byte two back and a
                                // raw key byte are added, so the result is additive in every
                                // input.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 241 + TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 116:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[164] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[167] + keyCode.GetNextByte())]];
                                break;
                            case 117:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + sBox[47] - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 118:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[66] + TryGetByte(i, (i - 3), bytesToEncode) - sBox[152] - keyCode.GetNextByte())];
                                break;
                            case 119:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[130] + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[111] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 120:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 123 - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 121:
                                // 247 is the same as subtracting 9. The raw previous byte and a
                                // raw key byte are subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte + 247 - TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 122:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() + 209 - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 123:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte() + sBox[12] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 124:
                                // Subtracting 228 equals adding 28. The raw byte two back and an
                                // sBox-wrapped key byte are subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte - 228 - TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 125:
                                encodedbytes[i] = cBox[(byte)(lastByte - 84 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[155] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 126:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + 106 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 127:
                                // Subtracting 142 equals adding 114. sBox of the previous byte and
                                // a raw key byte are subtracted before the double rotation.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 142 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 128:
                                // 168 minus 21 nets +147. The sBox of the previous byte is added
                                // and a raw key byte subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 168 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - 21 - keyCode.GetNextByte())]];
                                break;
                            case 129:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - 154 + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 130:
                                // 253 is the same as subtracting 3. The sBox of the byte four back
                                // is added and an sBox-wrapped key byte subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte + 253 + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 131:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[118] - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 132:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 44 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 133:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[47] - TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 134:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 41 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 135:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[119] + TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 136:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[214] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - 185 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 137:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - 245 + TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 138:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[84] - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 139:
                                // Subtracting 41 equals adding 215. sBox of the byte two back is
                                // added and a raw key byte subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 41 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 140:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[1] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 141:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[2] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 142:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[160] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 143:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[169] - TryGetByte(i, (i - 1), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 144:
                                encodedbytes[i] = cBox[(byte)(lastByte - 115 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[93] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 145:
                                encodedbytes[i] = cBox[(byte)(lastByte - 149 + TryGetByte(i, (i - 2), bytesToEncode) - sBox[70] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 146:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - sBox[151] - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 147:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - sBox[59] + TryGetByte(i, (i - 2), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 148:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[73] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 149:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[236] + TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 150:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 141 + TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 151:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[85] - TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 152:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 63 - TryGetByte(i, (i - 2), bytesToEncode) + sBox[89] + keyCode.GetNextByte())]];
                                break;
                            case 153:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - sBox[253] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 154:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[69] + TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 155:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 91 - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 156:
                                encodedbytes[i] = cBox[(byte)(lastByte - 145 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[184] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 157:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[137] + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 158:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[11] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 159:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[67] + TryGetByte(i, (i - 1), bytesToEncode) - 84 - keyCode.GetNextByte())];
                                break;
                            case 160:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[159] - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 161:
                                encodedbytes[i] = cBox[(byte)(lastByte - 153 - TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 162:
                                // Subtracting 191 equals adding 65. The raw byte four back is
                                // subtracted and a raw key byte added.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 191 - TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 163:
                                // The first raw draw is added and the second subtracted, so they
                                // cancel when equal. The fixed part is -96, which is +160.
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - 96 + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 164:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[84] + TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 165:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[247] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[85] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 166:
                                encodedbytes[i] = cBox[(byte)(lastByte + 161 - TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 167:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[42] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 168:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[91] - TryGetByte(i, (i - 3), bytesToEncode) - 163 + keyCode.GetNextByte())]];
                                break;
                            case 169:
                                // A raw key byte is subtracted before the neighbour is read and
                                // another added after. The fixed part is -53, which is +203.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - keyCode.GetNextByte() - 53 - TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 170:
                                // Subtracting 254 equals adding 2. sBox[55] and a raw key byte are
                                // added and the raw byte four back subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 254 - TryGetByte(i, (i - 4), bytesToEncode) + sBox[55] + keyCode.GetNextByte())]];
                                break;
                            case 171:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[146] - TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 172:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[116] + TryGetByte(i, (i - 1), bytesToEncode) + sBox[86] - keyCode.GetNextByte())];
                                break;
                            case 173:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 149 - TryGetByte(i, (i - 1), bytesToEncode) - sBox[187] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 174:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 216 + TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 175:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 165 - TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 176:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[184] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 177:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[95] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 178:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[173] + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + 95 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 179:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 74 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 180:
                                // Both raw draws are subtracted, one on each side of TryGetByte.
                                // 215 is added and the byte four back subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - keyCode.GetNextByte() + 215 - TryGetByte(i, (i - 4), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 181:
                                encodedbytes[i] = cBox[(byte)(lastByte + 89 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[173] - keyCode.GetNextByte())];
                                break;
                            case 182:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[6] - TryGetByte(i, (i - 3), bytesToEncode) + sBox[164] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 183:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + sBox[184] - TryGetByte(i, (i - 4), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 184:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 126 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 185:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[244] + TryGetByte(i, (i - 4), bytesToEncode) - 149 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 186:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 55 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 187:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[208] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 188:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[109] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + 164 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 189:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 66 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 190:
                                encodedbytes[i] = cBox[(byte)(lastByte - 224 - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 191:
                                encodedbytes[i] = cBox[(byte)(lastByte - 84 + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 192:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[83] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())]];
                                break;
                            case 193:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[74] - TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 194:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[233] + TryGetByte(i, (i - 4), bytesToEncode) + 86 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 195:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[187] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 196:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[231] - TryGetByte(i, (i - 3), bytesToEncode) + sBox[80] - keyCode.GetNextByte())]];
                                break;
                            case 197:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] + 42 + TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 198:
                                encodedbytes[i] = cBox[(byte)(lastByte + 80 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 199:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[140] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 200:
                                encodedbytes[i] = cBox[(byte)(lastByte + 15 - TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 201:
                                // 106 minus 172 nets -66, which is +190. sBox of the previous byte
                                // and an sBox-wrapped key byte are subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 106 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - 172 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 202:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[223] + TryGetByte(i, (i - 1), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 203:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 234 - TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 204:
                                encodedbytes[i] = cBox[(byte)(lastByte + 177 + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[142] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 205:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - 127 - TryGetByte(i, (i - 4), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 206:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[63] + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 207:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[64] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 208:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 37 + TryGetByte(i, (i - 4), bytesToEncode) - sBox[207] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 209:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[112] + TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 210:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[211] + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 211:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 77 - TryGetByte(i, (i - 3), bytesToEncode) - sBox[168] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 212:
                                // -164 and -76 total -240, which is +16 modulo 256. sBox of the
                                // byte three back is added and a raw key byte subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte - 164 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - 76 - keyCode.GetNextByte())];
                                break;
                            case 213:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[53] - TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 214:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + sBox[174] - TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 215:
                                encodedbytes[i] = cBox[(byte)(lastByte - 6 + TryGetByte(i, (i - 4), bytesToEncode) - sBox[189] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 216:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - sBox[112] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())]];
                                break;
                            case 217:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[134] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 218:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - 157 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 219:
                                // -84 and -66 total -150, which is +106. The raw byte four back
                                // and a raw key byte are subtracted before the double rotation.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 84 - TryGetByte(i, (i - 4), bytesToEncode) - 66 - keyCode.GetNextByte())]];
                                break;
                            case 220:
                                encodedbytes[i] = cBox[(byte)(lastByte - 242 + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 221:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - sBox[34] - TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 222:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[66] - TryGetByte(i, (i - 3), bytesToEncode) + 241 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 223:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - sBox[169] - TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 224:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 44 + TryGetByte(i, (i - 4), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 225:
                                encodedbytes[i] = cBox[(byte)(lastByte + 149 + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[19] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 226:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[2] - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 227:
                                // 126 and 127 add up to 253, the same as subtracting 3. Two sBox
                                // terms are subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte + 126 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] + 127 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 228:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 67 - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[196] + keyCode.GetNextByte())]];
                                break;
                            case 229:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] + sBox[152] + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 230:
                                encodedbytes[i] = cBox[(byte)(lastByte - 228 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[11] - keyCode.GetNextByte())];
                                break;
                            case 231:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 5 - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 232:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() - sBox[97] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 233:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[206] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 234:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 27 - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 235:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()] - sBox[113] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 236:
                                // 107 and 55 add up to 162. The raw byte two back and an
                                // sBox-wrapped key byte are subtracted.
                                encodedbytes[i] = cBox[(byte)(lastByte + 107 - TryGetByte(i, (i - 2), bytesToEncode) + 55 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 237:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 90 - TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())]];
                                break;
                            case 238:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[127] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 239:
                                // 202 and 212 add up to 414, which is 158 modulo 256. sBox of the
                                // previous byte is added and a raw key byte subtracted.
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 202 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + 212 - keyCode.GetNextByte())]];
                                break;
                            case 240:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + keyCode.GetNextByte() + sBox[67] - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 241:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[179] + TryGetByte(i, (i - 4), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 242:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[40] + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 243:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()] - sBox[251] + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 244:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - 104 - TryGetByte(i, (i - 2), bytesToEncode) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 245:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[142] + TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 246:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte() + 166 + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 247:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[211] - sBox[TryGetByte(i, (i - 2), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 248:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[153] + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 249:
                                encodedbytes[i] = cBox[(byte)(lastByte - 32 - TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 250:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[59] + sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[151] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 251:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + 155 + TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 252:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[49] - TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 253:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte - keyCode.GetNextByte() + sBox[83] + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())]];
                                break;
                            case 254:
                                encodedbytes[i] = cBox[cBox[(byte)(lastByte + sBox[211] + TryGetByte(i, (i - 1), bytesToEncode) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 255:
                                // 215 and 10 add up to 225, the same as subtracting 31. This last
                                // case, like the rest, writes a byte that the line after the
                                // switch passes through sBox twice.
                                encodedbytes[i] = cBox[(byte)(lastByte + 215 + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + 10 - keyCode.GetNextByte())];
                                break;
                        }
                        // Runs whatever case was chosen, so every High output byte is
                        // sBox[sBox[v]] for that case's value v. The byte stored here is what the
                        // swap pass may later move to another position.
                        encodedbytes[i] = sBox[sBox[encodedbytes[i]]];
                        break;
                    // Medium draws one key byte for the selector, and at most one more inside most
                    // formulas. Some cases draw none, so the number of draws per byte varies with
                    // the chosen case.
                    case SecurityLevel.Medium:
                        // Same chaining as High: a fresh key byte plus the previous input byte,
                        // taken before lastByte moves on to the current byte.
                        rawCode = (byte)(keyCode.GetNextByte() + lastByte);
                        lastByte = encodedbytes[i];
                        // Unlike High, Medium switches on rawCode itself, with no sBox pass on the
                        // selector.
                        switch (rawCode)
                        {

                            case 0:
                                // sBox of the byte three back is added before one cBox rotation.
                                // At positions 1 to 3 TryGetByte substitutes the previous input
                                // byte; at position 0 it draws a key byte.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 1:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 2:
                                // No cBox here: the sum goes straight to the final sBox pass.
                                // sBox[172] is subtracted as a key-dependent constant and the raw
                                // byte four back added.
                                encodedbytes[i] = (byte)(lastByte - sBox[172] + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 3:
                                // Raw byte three back added and a raw key byte subtracted; with
                                // the neighbour equal to the key byte, the value reaching the sBox
                                // pass is lastByte unchanged.
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 3), bytesToEncode) - keyCode.GetNextByte());
                                break;
                            case 4:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[52] - sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 5:
                                // Subtracts 8 and rotates once: lastByte 3 gives -5, cast to 251,
                                // and with rotation 10 cBox[251] is 5. This case draws no key byte
                                // beyond the selector.
                                encodedbytes[i] = cBox[(byte)(lastByte - 8)];
                                break;
                            case 6:
                                encodedbytes[i] = (byte)(lastByte - sBox[65] - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 7:
                                // Adds 144 before one rotation; 144 is exactly half of 288, so
                                // lastByte 200 maps to index 88.
                                encodedbytes[i] = cBox[(byte)(lastByte + 144)];
                                break;
                            case 8:
                                encodedbytes[i] = (byte)(lastByte - sBox[246] - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 9:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[241])];
                                break;
                            case 10:
                                encodedbytes[i] = cBox[(byte)(lastByte - 126 - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 11:
                                encodedbytes[i] = (byte)(lastByte - sBox[12] - TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 12:
                                encodedbytes[i] = (byte)(lastByte + 60 + sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 13:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[54] + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 14:
                                encodedbytes[i] = cBox[(byte)(lastByte + 185 + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 15:
                                // Subtracting 219 is the same as adding 37: lastByte 10 gives
                                // -209, cast to 47, which equals 10 + 37. The sBox pass then
                                // follows.
                                encodedbytes[i] = (byte)(lastByte - 219);
                                break;
                            case 16:
                                // sBox of the previous byte and a raw key byte are subtracted
                                // without a cBox rotation.
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte());
                                break;
                            case 17:
                                encodedbytes[i] = cBox[(byte)(lastByte - 220 - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 18:
                                encodedbytes[i] = (byte)(lastByte - sBox[231]);
                                break;
                            case 19:
                                // A fixed step down by 80: lastByte 50 gives -30, cast to 226,
                                // before the double sBox pass.
                                encodedbytes[i] = (byte)(lastByte - 80);
                                break;
                            case 20:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 21:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;

                            case 22:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 23:
                                encodedbytes[i] = cBox[(byte)(lastByte + 210)];
                                break;
                            case 24:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 25:
                                encodedbytes[i] = (byte)(lastByte - 205 + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 26:
                                encodedbytes[i] = (byte)(lastByte + 89 - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 27:
                                encodedbytes[i] = (byte)(lastByte - 93 + sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 28:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 29:
                                encodedbytes[i] = (byte)(lastByte - 165);
                                break;
                            case 30:
                                // The raw byte two back and an sBox-wrapped key byte are
                                // subtracted, then one rotation. At position 0, TryGetByte's key
                                // draw comes before the sBox-wrapped one.
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 31:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 32:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 33:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 34:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 35:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 36:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte());
                                break;
                            case 37:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 38:
                                encodedbytes[i] = (byte)(lastByte + 237 - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 39:
                                // Adds 24 and nothing else: lastByte 240 gives 264, cast to 8. No
                                // neighbour, no extra key draw.
                                encodedbytes[i] = (byte)(lastByte + 24);
                                break;
                            case 40:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 41:
                                encodedbytes[i] = cBox[(byte)(lastByte + 103 + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 42:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 43:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte());
                                break;
                            case 44:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 45:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 46:
                                encodedbytes[i] = cBox[(byte)(lastByte - 169 + TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 47:
                                // 24 plus the raw byte four back is added; at position 4 the index
                                // is 0, so bytesToEncode[3] is used.
                                encodedbytes[i] = (byte)(lastByte + 24 + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 48:
                                encodedbytes[i] = (byte)(lastByte + sBox[48] - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 49:
                                encodedbytes[i] = (byte)(lastByte + 32 - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 50:
                                // Subtracting 124 equals adding 132. The raw byte four back is
                                // added.
                                encodedbytes[i] = (byte)(lastByte - 124 + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 51:
                                encodedbytes[i] = cBox[(byte)(lastByte - 25 + TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 52:
                                encodedbytes[i] = (byte)(lastByte + sBox[38] - sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 53:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 54:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 55:
                                encodedbytes[i] = (byte)(lastByte + sBox[33]);
                                break;
                            case 56:
                                encodedbytes[i] = (byte)(lastByte + 170 + sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 57:
                                encodedbytes[i] = cBox[(byte)(lastByte - 51 + TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 58:
                                encodedbytes[i] = (byte)(lastByte + 180 + sBox[TryGetByte(i, (i - 3), bytesToEncode)]);
                                break;
                            case 59:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[248] + sBox[TryGetByte(i, (i - 1), bytesToEncode)])];
                                break;
                            case 60:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[34] - TryGetByte(i, (i - 2), bytesToEncode))];
                                break;

                            case 61:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 62:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 63:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[233])];
                                break;
                            case 64:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[7] + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 65:
                                // A fixed step down by 44 with no other input; lastByte 40 gives
                                // -4, cast to 252.
                                encodedbytes[i] = (byte)(lastByte - 44);
                                break;
                            case 66:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[136] + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 67:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[65])];
                                break;
                            case 68:
                                encodedbytes[i] = cBox[(byte)(lastByte + 209 + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 69:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 70:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 71:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 72:
                                encodedbytes[i] = cBox[(byte)(lastByte + 16)];
                                break;
                            case 73:
                                encodedbytes[i] = cBox[(byte)(lastByte - 41 + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 74:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 75:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 76:
                                encodedbytes[i] = cBox[(byte)(lastByte + 124)];
                                break;
                            case 77:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte());
                                break;
                            case 78:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[229])];
                                break;
                            case 79:
                                encodedbytes[i] = (byte)(lastByte + sBox[219] + TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 80:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode) - keyCode.GetNextByte())];
                                break;
                            case 81:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 82:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[139] + sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 83:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 84:
                                encodedbytes[i] = cBox[(byte)(lastByte - 168 + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 85:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[241])];
                                break;
                            case 86:
                                // Subtracting 145 equals adding 111, plus the raw previous byte.
                                encodedbytes[i] = (byte)(lastByte - 145 + TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 87:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 88:
                                encodedbytes[i] = cBox[(byte)(lastByte + 82)];
                                break;
                            case 89:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 90:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[201] + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 91:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 92:
                                encodedbytes[i] = cBox[(byte)(lastByte + 221 + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 93:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)]);
                                break;
                            case 94:
                                encodedbytes[i] = (byte)(lastByte + sBox[153] + TryGetByte(i, (i - 4), bytesToEncode));
                                break;

                            case 95:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[41])];
                                break;
                            case 96:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[115])];
                                break;
                            case 97:
                                encodedbytes[i] = (byte)(lastByte - sBox[77]);
                                break;
                            case 98:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 99:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 100:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 101:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 102:
                                encodedbytes[i] = cBox[(byte)(lastByte + 120 + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 103:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 104:
                                // A fixed step down by 90; lastByte 90 gives exactly 0 before the
                                // sBox pass.
                                encodedbytes[i] = (byte)(lastByte - 90);
                                break;
                            case 105:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 106:
                                encodedbytes[i] = (byte)(lastByte + sBox[211] - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 107:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 108:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 109:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 110:
                                encodedbytes[i] = (byte)(lastByte - 43);
                                break;
                            case 111:
                                encodedbytes[i] = (byte)(lastByte - sBox[96]);
                                break;
                            case 112:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 113:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + keyCode.GetNextByte());
                                break;
                            case 114:
                                encodedbytes[i] = (byte)(lastByte + sBox[75]);
                                break;
                            case 115:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte());
                                break;
                            case 116:
                                encodedbytes[i] = cBox[(byte)(lastByte + 228 - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 117:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte());
                                break;
                            case 118:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 119:
                                encodedbytes[i] = cBox[(byte)(lastByte + 192 + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 120:
                                encodedbytes[i] = (byte)(lastByte - sBox[135] + sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 121:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 1), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 122:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;

                            case 123:
                                encodedbytes[i] = cBox[(byte)(lastByte + 61 - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 124:
                                encodedbytes[i] = (byte)(lastByte + 250 - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 125:
                                encodedbytes[i] = (byte)(lastByte + sBox[133] + TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 126:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 127:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 128:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[18])];
                                break;
                            case 129:
                                // Subtracting 251 is the same as adding 5, so this is lastByte + 5
                                // minus the raw byte four back.
                                encodedbytes[i] = (byte)(lastByte - 251 - TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 130:
                                encodedbytes[i] = (byte)(lastByte + sBox[55] - TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 131:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[109] + sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 132:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 133:
                                encodedbytes[i] = (byte)(lastByte - sBox[26] + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 134:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 135:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 136:
                                // A fixed step up by 138; lastByte 200 gives 338, cast to 82.
                                encodedbytes[i] = (byte)(lastByte + 138);
                                break;
                            case 137:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 138:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[11])];
                                break;
                            case 139:
                                encodedbytes[i] = (byte)(lastByte - sBox[53]);
                                break;
                            case 140:
                                encodedbytes[i] = cBox[(byte)(lastByte + 91)];
                                break;
                            case 141:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 142:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 143:
                                encodedbytes[i] = cBox[(byte)(lastByte - 101)];
                                break;
                            case 144:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 145:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 146:
                                encodedbytes[i] = (byte)(lastByte - sBox[220]);
                                break;
                            case 147:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[149])];
                                break;
                            case 148:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 149:
                                // A fixed step up by 148; lastByte 108 gives 256, cast to 0.
                                encodedbytes[i] = (byte)(lastByte + 148);
                                break;
                            case 150:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode) - keyCode.GetNextByte());
                                break;
                            case 151:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 152:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[65])];
                                break;
                            case 153:
                                encodedbytes[i] = cBox[(byte)(lastByte - 59 + sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 154:
                                encodedbytes[i] = cBox[(byte)(lastByte - 90)];
                                break;
                            case 155:
                                encodedbytes[i] = (byte)(lastByte + sBox[251] - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 156:
                                encodedbytes[i] = cBox[(byte)(lastByte - 65)];
                                break;
                            case 157:
                                encodedbytes[i] = (byte)(lastByte + sBox[251] - TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 158:
                                encodedbytes[i] = (byte)(lastByte + sBox[84] + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 159:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[1] + sBox[TryGetByte(i, (i - 1), bytesToEncode)])];
                                break;
                            case 160:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 161:
                                encodedbytes[i] = cBox[(byte)(lastByte + 107 - sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 162:
                                encodedbytes[i] = (byte)(lastByte - sBox[229]);
                                break;
                            case 163:
                                encodedbytes[i] = (byte)(lastByte - 93);
                                break;
                            case 164:
                                encodedbytes[i] = cBox[(byte)(lastByte - 51 - sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 165:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)] + keyCode.GetNextByte());
                                break;
                            case 166:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 3), bytesToEncode) + keyCode.GetNextByte())];
                                break;
                            case 167:
                                encodedbytes[i] = (byte)(lastByte + 251 - TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 168:
                                encodedbytes[i] = cBox[(byte)(lastByte + 69)];
                                break;
                            case 169:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[154] + sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 170:
                                encodedbytes[i] = (byte)(lastByte - sBox[120]);
                                break;
                            case 171:
                                encodedbytes[i] = (byte)(lastByte + sBox[192]);
                                break;
                            case 172:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 2), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;

                            case 173:
                                encodedbytes[i] = cBox[(byte)(lastByte + 111)];
                                break;
                            case 174:
                                encodedbytes[i] = cBox[(byte)(lastByte + 242 + TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 175:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode) + keyCode.GetNextByte());
                                break;
                            case 176:
                                // Subtracting 127 equals adding 129: lastByte 0 gives 129 and
                                // lastByte 200 gives 73.
                                encodedbytes[i] = (byte)(lastByte - 127);
                                break;
                            case 177:
                                // Subtracting 250 equals adding 6, so this case indexes cBox at
                                // lastByte + 6; lastByte 252 lands on index 2.
                                encodedbytes[i] = cBox[(byte)(lastByte - 250)];
                                break;
                            case 178:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 179:
                                encodedbytes[i] = (byte)(lastByte - 105 + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 180:
                                // A fixed step up by 20; lastByte 250 gives 270, cast to 14.
                                encodedbytes[i] = (byte)(lastByte + 20);
                                break;
                            case 181:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 182:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 183:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 184:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[128] - sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 185:
                                // A fixed step down by 25; lastByte 10 gives -15, cast to 241.
                                encodedbytes[i] = (byte)(lastByte - 25);
                                break;
                            case 186:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 187:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 3), bytesToEncode)]);
                                break;
                            case 188:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)])];
                                break;
                            case 189:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 190:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)])];
                                break;
                            case 191:
                                encodedbytes[i] = (byte)(lastByte + sBox[57]);
                                break;

                            case 192:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 193:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 2), bytesToEncode)]);
                                break;
                            case 194:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 195:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 196:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[5] - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 197:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[252])];
                                break;
                            case 198:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[36] - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 199:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 200:
                                // 215 added and the raw byte two back subtracted; with neighbour
                                // 215 the value reaching the sBox pass is lastByte unchanged.
                                encodedbytes[i] = (byte)(lastByte + 215 - TryGetByte(i, (i - 2), bytesToEncode));
                                break;
                            case 201:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode))];
                                break;
                            case 202:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[243] - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 203:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 204:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 205:
                                encodedbytes[i] = cBox[(byte)(lastByte - 206 + sBox[TryGetByte(i, (i - 3), bytesToEncode)])];
                                break;
                            case 206:
                                encodedbytes[i] = cBox[(byte)(lastByte + 47)];
                                break;
                            case 207:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 208:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 3), bytesToEncode) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 209:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 2), bytesToEncode) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 210:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 211:
                                encodedbytes[i] = (byte)(lastByte + 72 + sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 212:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 213:
                                encodedbytes[i] = cBox[(byte)(lastByte - 86)];
                                break;
                            case 214:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 215:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 4), bytesToEncode)] - keyCode.GetNextByte())];
                                break;
                            case 216:
                                encodedbytes[i] = cBox[(byte)(lastByte + 141 + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 217:
                                encodedbytes[i] = (byte)(lastByte + 160 - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 218:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 219:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 220:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)] + keyCode.GetNextByte());
                                break;

                            case 221:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 222:
                                encodedbytes[i] = (byte)(lastByte + sBox[83]);
                                break;
                            case 223:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 224:
                                encodedbytes[i] = (byte)(lastByte + sBox[199]);
                                break;
                            case 225:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 226:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[131])];
                                break;
                            case 227:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[122])];
                                break;
                            case 228:
                                encodedbytes[i] = cBox[(byte)(lastByte + 133)];
                                break;
                            case 229:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 2), bytesToEncode))];
                                break;
                            case 230:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 231:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[7] + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 232:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[202])];
                                break;
                            case 233:
                                encodedbytes[i] = (byte)(lastByte + sBox[51] + sBox[TryGetByte(i, (i - 3), bytesToEncode)]);
                                break;
                            case 234:
                                // Subtracts 13 and rotates once; with rotation 10 the net effect
                                // is lastByte - 3, so lastByte 1 ends at 254 before the sBox pass.
                                encodedbytes[i] = cBox[(byte)(lastByte - 13)];
                                break;
                            case 235:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 236:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 3), bytesToEncode)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 237:
                                encodedbytes[i] = (byte)(lastByte - TryGetByte(i, (i - 3), bytesToEncode));
                                break;
                            case 238:
                                encodedbytes[i] = (byte)(lastByte - sBox[183] - sBox[TryGetByte(i, (i - 1), bytesToEncode)]);
                                break;
                            case 239:
                                encodedbytes[i] = (byte)(lastByte - sBox[TryGetByte(i, (i - 4), bytesToEncode)]);
                                break;
                            case 240:
                                encodedbytes[i] = cBox[(byte)(lastByte - TryGetByte(i, (i - 4), bytesToEncode) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 241:
                                encodedbytes[i] = (byte)(lastByte + sBox[33]);
                                break;
                            case 242:
                                encodedbytes[i] = cBox[(byte)(lastByte - 114 - sBox[TryGetByte(i, (i - 1), bytesToEncode)])];
                                break;
                            case 243:
                                encodedbytes[i] = cBox[(byte)(lastByte + 80 - TryGetByte(i, (i - 3), bytesToEncode))];
                                break;
                            case 244:
                                encodedbytes[i] = cBox[(byte)(lastByte + TryGetByte(i, (i - 4), bytesToEncode))];
                                break;
                            case 245:
                                encodedbytes[i] = (byte)(lastByte + sBox[TryGetByte(i, (i - 1), bytesToEncode)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 246:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 2), bytesToEncode)])];
                                break;
                            case 247:
                                encodedbytes[i] = (byte)(lastByte - sBox[187]);
                                break;
                            case 248:
                                encodedbytes[i] = (byte)(lastByte + TryGetByte(i, (i - 1), bytesToEncode));
                                break;
                            case 249:
                                encodedbytes[i] = (byte)(lastByte - 84 + TryGetByte(i, (i - 4), bytesToEncode));
                                break;
                            case 250:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[136] - sBox[TryGetByte(i, (i - 4), bytesToEncode)])];
                                break;
                            case 251:
                                // Adding 254 is the same as subtracting 2: lastByte 0 gives 254, 1
                                // gives 255 and 5 gives 3.
                                encodedbytes[i] = (byte)(lastByte + 254);
                                break;
                            case 252:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[TryGetByte(i, (i - 2), bytesToEncode)] + keyCode.GetNextByte())];
                                break;
                            case 253:
                                // Adds 64 and rotates once; lastByte 200 gives index 8, and with
                                // rotation 10 the case value is 18.
                                encodedbytes[i] = cBox[(byte)(lastByte + 64)];
                                break;
                            case 254:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[TryGetByte(i, (i - 1), bytesToEncode)] - keyCode.GetNextByte())];
                                break;

                            case 255:
                                // The last Medium case subtracts a fixed sBox entry and rotates
                                // once, with no neighbour and no extra key draw.
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[249])];
                                break;
                        }
                        // Medium ends with the same double sBox pass as High, so even the cases
                        // that skip cBox still pass through the key-shifted table.
                        encodedbytes[i] = sBox[sBox[encodedbytes[i]]];
                        break;
                    // Low draws one key byte for the selector and at most one more inside the
                    // formula. It reads no neighbours and adds no sBox pass at the end.
                    case SecurityLevel.Low:
                        // No chaining at this level: the selector is a fresh key byte alone, so
                        // the previous input byte has no effect on which formula runs.
                        rawCode = keyCode.GetNextByte();
                        // At Low this value only carries the current input byte into the case
                        // formula; no later selector reads it.
                        lastByte = encodedbytes[i];
                        // The 256 Low cases use only lastByte, literals, fixed or key-indexed sBox
                        // entries, key bytes and cBox. TryGetByte never appears, so each output
                        // byte depends only on its own input byte and the key.
                        switch (rawCode)
                        {

                            case 0:
                                // Subtracts one fixed sBox entry and draws no further key byte;
                                // the result is written without cBox or any later sBox pass.
                                encodedbytes[i] = (byte)(lastByte - sBox[55]);
                                break;
                            case 1:
                                // Adds a raw key byte and then the rotation amount through cBox; a
                                // key byte of 5 with rotation 10 moves lastByte up by 15.
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 2:
                                // Adds sBox at a key-chosen index, then rotates once; the extra
                                // draw makes the step size vary from byte to byte.
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 3:
                                encodedbytes[i] = cBox[(byte)(lastByte + 35)];
                                break;
                            case 4:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 5:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 6:
                                // Subtracts a raw key byte, with no table involved; lastByte 3 and
                                // key byte 10 give 249.
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 7:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 8:
                                // A fixed step up by 104; lastByte 200 gives 304, cast to 48.
                                encodedbytes[i] = (byte)(lastByte + 104);
                                break;
                            case 9:
                                encodedbytes[i] = (byte)(lastByte - sBox[247]);
                                break;
                            case 10:
                                encodedbytes[i] = (byte)(lastByte - 51);
                                break;
                            case 11:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 12:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[190])];
                                break;
                            case 13:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[139])];
                                break;
                            case 14:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 15:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 16:
                                encodedbytes[i] = (byte)(lastByte - 90);
                                break;
                            case 17:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 18:
                                encodedbytes[i] = cBox[(byte)(lastByte - 95)];
                                break;
                            case 19:
                                // Adding 200 is the same as subtracting 56; lastByte 100 gives 44.
                                encodedbytes[i] = (byte)(lastByte + 200);
                                break;
                            case 20:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 21:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 22:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 23:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 24:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 25:
                                encodedbytes[i] = (byte)(lastByte + sBox[247]);
                                break;
                            case 26:
                                encodedbytes[i] = cBox[(byte)(lastByte - 84)];
                                break;
                            case 27:
                                encodedbytes[i] = (byte)(lastByte + sBox[89]);
                                break;
                            case 28:
                                encodedbytes[i] = (byte)(lastByte + 244);
                                break;
                            case 29:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 30:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 31:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 32:
                                // Subtracting 231 equals adding 25; lastByte 240 gives 9 either
                                // way.
                                encodedbytes[i] = (byte)(lastByte - 231);
                                break;
                            case 33:
                                encodedbytes[i] = (byte)(lastByte + 58);
                                break;
                            case 34:
                                encodedbytes[i] = (byte)(lastByte + 144);
                                break;
                            case 35:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[76])];
                                break;
                            case 36:
                                encodedbytes[i] = cBox[(byte)(lastByte - 13)];
                                break;
                            case 37:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 38:
                                // Subtracting 230 equals adding 26; lastByte 230 gives exactly 0.
                                encodedbytes[i] = (byte)(lastByte - 230);
                                break;
                            case 39:
                                encodedbytes[i] = cBox[(byte)(lastByte + 196)];
                                break;
                            case 40:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 41:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 42:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 43:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 44:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 45:
                                encodedbytes[i] = cBox[(byte)(lastByte + 12)];
                                break;
                            case 46:
                                encodedbytes[i] = cBox[(byte)(lastByte - 95)];
                                break;
                            case 47:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 48:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 49:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[18])];
                                break;
                            case 50:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 51:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 52:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 53:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 54:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 55:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;

                            case 56:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 57:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 58:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 59:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 60:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[98])];
                                break;
                            case 61:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 62:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 63:
                                encodedbytes[i] = (byte)(lastByte - sBox[198]);
                                break;

                            case 64:
                                encodedbytes[i] = cBox[(byte)(lastByte - 59)];
                                break;
                            case 65:
                                encodedbytes[i] = (byte)(lastByte + 75);
                                break;
                            case 66:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 67:
                                encodedbytes[i] = (byte)(lastByte + sBox[60]);
                                break;
                            case 68:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 69:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 70:
                                encodedbytes[i] = (byte)(lastByte + sBox[170]);
                                break;
                            case 71:
                                encodedbytes[i] = (byte)(lastByte - sBox[226]);
                                break;
                            case 72:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 73:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 74:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 75:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 76:
                                encodedbytes[i] = (byte)(lastByte - sBox[11]);
                                break;
                            case 77:
                                encodedbytes[i] = (byte)(lastByte + sBox[254]);
                                break;
                            case 78:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 79:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 80:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 81:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 82:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[180])];
                                break;
                            case 83:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 84:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[241])];
                                break;
                            case 85:
                                encodedbytes[i] = (byte)(lastByte - 70);
                                break;
                            case 86:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 87:
                                encodedbytes[i] = (byte)(lastByte - sBox[43]);
                                break;
                            case 88:
                                encodedbytes[i] = (byte)(lastByte - 27);
                                break;
                            case 89:
                                encodedbytes[i] = (byte)(lastByte + 208);
                                break;
                            case 90:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 91:
                                encodedbytes[i] = (byte)(lastByte + 26);
                                break;
                            case 92:
                                encodedbytes[i] = (byte)(lastByte - sBox[112]);
                                break;
                            case 93:
                                encodedbytes[i] = cBox[(byte)(lastByte - 161)];
                                break;
                            case 94:
                                encodedbytes[i] = (byte)(lastByte - sBox[208]);
                                break;
                            case 95:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 96:
                                encodedbytes[i] = (byte)(lastByte + sBox[20]);
                                break;
                            case 97:
                                encodedbytes[i] = (byte)(lastByte - 233);
                                break;
                            case 98:
                                // Subtracting 253 equals adding 3; lastByte 254 gives 1.
                                encodedbytes[i] = (byte)(lastByte - 253);
                                break;
                            case 99:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 100:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[120])];
                                break;
                            case 101:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[214])];
                                break;
                            case 102:
                                encodedbytes[i] = (byte)(lastByte + 209);
                                break;
                            case 103:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[5])];
                                break;
                            case 104:
                                encodedbytes[i] = (byte)(lastByte - 116);
                                break;
                            case 105:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[142])];
                                break;
                            case 106:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;

                            case 107:
                                encodedbytes[i] = (byte)(lastByte + 115);
                                break;
                            case 108:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 109:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 110:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[70])];
                                break;
                            case 111:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 112:
                                encodedbytes[i] = cBox[(byte)(lastByte - 134)];
                                break;
                            case 113:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 114:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 115:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 116:
                                encodedbytes[i] = (byte)(lastByte + 228);
                                break;
                            case 117:
                                // The smallest step: 255 wraps to 0 and every other value rises by
                                // one.
                                encodedbytes[i] = (byte)(lastByte + 1);
                                break;
                            case 118:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 119:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 120:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 121:
                                encodedbytes[i] = cBox[(byte)(lastByte + 72)];
                                break;
                            case 122:
                                // Subtracting 142 equals adding 114 before one rotation; lastByte
                                // 100 gives index 214.
                                encodedbytes[i] = cBox[(byte)(lastByte - 142)];
                                break;
                            case 123:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 124:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 125:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[243])];
                                break;
                            case 126:
                                encodedbytes[i] = cBox[(byte)(lastByte - 160)];
                                break;
                            case 127:
                                encodedbytes[i] = (byte)(lastByte + sBox[89]);
                                break;
                            case 128:
                                encodedbytes[i] = (byte)(lastByte - sBox[91]);
                                break;
                            case 129:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 130:
                                encodedbytes[i] = (byte)(lastByte - sBox[134]);
                                break;
                            case 131:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 132:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 133:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[86])];
                                break;
                            case 134:
                                encodedbytes[i] = (byte)(lastByte - 216);
                                break;
                            case 135:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 136:
                                encodedbytes[i] = cBox[(byte)(lastByte + 228)];
                                break;
                            case 137:
                                encodedbytes[i] = (byte)(lastByte + sBox[94]);
                                break;
                            case 138:
                                // A fixed step up by 176; lastByte 80 gives 256, cast to 0.
                                encodedbytes[i] = (byte)(lastByte + 176);
                                break;
                            case 139:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 140:
                                encodedbytes[i] = cBox[(byte)(lastByte + 226)];
                                break;
                            case 141:
                                encodedbytes[i] = (byte)(lastByte - sBox[101]);
                                break;
                            case 142:
                                encodedbytes[i] = cBox[(byte)(lastByte - 21)];
                                break;
                            case 143:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 144:
                                encodedbytes[i] = cBox[(byte)(lastByte + 38)];
                                break;
                            case 145:
                                encodedbytes[i] = cBox[(byte)(lastByte + 185)];
                                break;
                            case 146:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 147:
                                encodedbytes[i] = cBox[(byte)(lastByte - 211)];
                                break;
                            case 148:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 149:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;

                            case 150:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 151:
                                encodedbytes[i] = cBox[(byte)(lastByte + 76)];
                                break;
                            case 152:
                                encodedbytes[i] = (byte)(lastByte + 165);
                                break;
                            case 153:
                                encodedbytes[i] = cBox[(byte)(lastByte - 48)];
                                break;
                            case 154:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 155:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[176])];
                                break;
                            case 156:
                                encodedbytes[i] = (byte)(lastByte + 177);
                                break;
                            case 157:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 158:
                                encodedbytes[i] = (byte)(lastByte - 132);
                                break;
                            case 159:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[239])];
                                break;
                            case 160:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 161:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 162:
                                encodedbytes[i] = (byte)(lastByte + 211);
                                break;
                            case 163:
                                // Subtracting 239 equals adding 17; lastByte 239 gives exactly 0.
                                encodedbytes[i] = (byte)(lastByte - 239);
                                break;
                            case 164:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 165:
                                encodedbytes[i] = cBox[(byte)(lastByte + 215)];
                                break;
                            case 166:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 167:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 168:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 169:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 170:
                                encodedbytes[i] = (byte)(lastByte - sBox[208]);
                                break;
                            case 171:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 172:
                                encodedbytes[i] = (byte)(lastByte - sBox[185]);
                                break;
                            case 173:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 174:
                                encodedbytes[i] = (byte)(lastByte + 59);
                                break;
                            case 175:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 176:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 177:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 178:
                                encodedbytes[i] = (byte)(lastByte - 197);
                                break;
                            case 179:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[31])];
                                break;
                            case 180:
                                encodedbytes[i] = (byte)(lastByte - sBox[219]);
                                break;
                            case 181:
                                encodedbytes[i] = cBox[(byte)(lastByte - 41)];
                                break;
                            case 182:
                                encodedbytes[i] = (byte)(lastByte - 27);
                                break;
                            case 183:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 184:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[126])];
                                break;
                            case 185:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[130])];
                                break;
                            case 186:
                                encodedbytes[i] = (byte)(lastByte - sBox[214]);
                                break;
                            case 187:
                                encodedbytes[i] = cBox[(byte)(lastByte + 201)];
                                break;
                            case 188:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[95])];
                                break;
                            case 189:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 190:
                                encodedbytes[i] = cBox[(byte)(lastByte + 101)];
                                break;
                            case 191:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 192:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 193:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 194:
                                // Subtracting 205 equals adding 51; lastByte 10 gives -195, cast
                                // to 61.
                                encodedbytes[i] = (byte)(lastByte - 205);
                                break;
                            case 195:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 196:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 197:
                                encodedbytes[i] = (byte)(lastByte - 61);
                                break;
                            case 198:
                                encodedbytes[i] = (byte)(lastByte - sBox[209]);
                                break;
                            case 199:
                                encodedbytes[i] = (byte)(lastByte + sBox[14]);
                                break;
                            case 200:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 201:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 202:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 203:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 204:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 205:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 206:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 207:
                                encodedbytes[i] = (byte)(lastByte + sBox[92]);
                                break;
                            case 208:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 209:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 210:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 211:
                                encodedbytes[i] = cBox[(byte)(lastByte + 97)];
                                break;
                            case 212:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[243])];
                                break;
                            case 213:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 214:
                                encodedbytes[i] = (byte)(lastByte - sBox[12]);
                                break;
                            case 215:
                                encodedbytes[i] = (byte)(lastByte + sBox[62]);
                                break;
                            case 216:
                                encodedbytes[i] = (byte)(lastByte + sBox[170]);
                                break;

                            case 217:
                                encodedbytes[i] = (byte)(lastByte + sBox[90]);
                                break;
                            case 218:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 219:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 220:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[215])];
                                break;
                            case 221:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[135])];
                                break;
                            case 222:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 223:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 224:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;
                            case 225:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[244])];
                                break;
                            case 226:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 227:
                                encodedbytes[i] = cBox[(byte)(lastByte - keyCode.GetNextByte())];
                                break;
                            case 228:
                                encodedbytes[i] = (byte)(lastByte + 113);
                                break;
                            case 229:
                                encodedbytes[i] = (byte)(lastByte + 40);
                                break;
                            case 230:
                                encodedbytes[i] = cBox[(byte)(lastByte + 103)];
                                break;
                            case 231:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 232:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 233:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[keyCode.GetNextByte()])];
                                break;
                            case 234:
                                encodedbytes[i] = (byte)(lastByte - 126);
                                break;
                            case 235:
                                encodedbytes[i] = cBox[(byte)(lastByte + sBox[129])];
                                break;
                            case 236:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[47])];
                                break;
                            case 237:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[16])];
                                break;
                            case 238:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 239:
                                // Subtracting 220 equals adding 36; lastByte 230 gives 10.
                                encodedbytes[i] = (byte)(lastByte - 220);
                                break;
                            case 240:
                                encodedbytes[i] = (byte)(lastByte - sBox[keyCode.GetNextByte()]);
                                break;
                            case 241:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 242:
                                encodedbytes[i] = cBox[(byte)(lastByte + 27)];
                                break;
                            case 243:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;
                            case 244:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[keyCode.GetNextByte()])];
                                break;

                            case 245:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[105])];
                                break;
                            case 246:
                                encodedbytes[i] = (byte)(lastByte - 98);
                                break;
                            case 247:
                                encodedbytes[i] = (byte)(lastByte - keyCode.GetNextByte());
                                break;
                            case 248:
                                encodedbytes[i] = (byte)(lastByte + sBox[29]);
                                break;
                            case 249:
                                encodedbytes[i] = (byte)(lastByte + keyCode.GetNextByte());
                                break;

                            case 250:
                                encodedbytes[i] = cBox[(byte)(lastByte + keyCode.GetNextByte())];
                                break;
                            case 251:
                                encodedbytes[i] = cBox[(byte)(lastByte + 33)];
                                break;
                            case 252:
                                // Subtracting 117 equals adding 139; lastByte 117 gives exactly 0.
                                encodedbytes[i] = (byte)(lastByte - 117);
                                break;
                            case 253:
                                encodedbytes[i] = (byte)(lastByte + sBox[keyCode.GetNextByte()]);
                                break;
                            case 254:
                                encodedbytes[i] = cBox[(byte)(lastByte - sBox[94])];
                                break;
                            case 255:
                                // Subtracts 80 and rotates once; with rotation 10 the net effect
                                // is lastByte - 70.
                                encodedbytes[i] = cBox[(byte)(lastByte - 80)];
                                break;
                        }
                        // Low ends here, with no sBox pass and, below, no swap pass. Each Low
                        // output byte therefore stays at the position of the input byte it came
                        // from.
                        break;
                }
            }
            // The swap pass only runs for inputs of 11 bytes or more, so shorter outputs keep
            // every byte at its own position. Low enters neither branch below.
            if (bytesToEncode.Length > 10)
            {
                int length;
                byte changingByte;
                // An int, because ChangeCode returns an array position, and inputs longer than 256
                // bytes need positions outside a byte's range.
                int changingCode;
                // High visits every position and Medium every third; the partner for each comes
                // from ChangeCode and a fresh change byte.
                if (SecurityLevel == SecurityLevel.High)
                {
                    length = encodedbytes.Length;
                    // Positions are visited in increasing order, and a byte moved forward can be
                    // moved again when its new position is visited. The visiting order is
                    // therefore part of the result. With 12 bytes, positions 0 and 1 take forward
                    // offsets, 2 to 10 a single step either way, and 11 a backward offset.
                    for (int i = 0; i < length; i++)
                    {
                        changingByte = encodedbytes[i];
                        // One GetNextChangeByte draw per visited position. ChangeCode's branches
                        // keep the returned position inside 0..length-1, so both array accesses
                        // below stay in range.
                        changingCode = ChangeCode(keyCode.GetNextChangeByte(), i, length);
                        // Three-step exchange with changingByte as the temporary; the order of the
                        // two writes is what keeps both bytes.
                        encodedbytes[i] = encodedbytes[changingCode];
                        encodedbytes[changingCode] = changingByte;
                    }
                }
                else if (SecurityLevel == SecurityLevel.Medium)
                {
                    length = encodedbytes.Length;
                    // Only positions 0, 3, 6 and so on are visited; with 12 bytes that is 0, 3, 6
                    // and 9, so four change bytes are drawn against twelve at High.
                    for (int i = 0; i < length; i = i + 3)
                    {
                        changingByte = encodedbytes[i];
                        // Same partner rule as High, computed for the visited position only; bytes
                        // at unvisited positions move only if they are chosen as a partner.
                        changingCode = ChangeCode(keyCode.GetNextChangeByte(), i, length);
                        encodedbytes[i] = encodedbytes[changingCode];
                        encodedbytes[changingCode] = changingByte;
                    }
                }
            }
            // Because of the swap pass, output position i need not hold the byte computed for
            // input position i when the input is longer than ten bytes.
            return encodedbytes;
        }

        /// <summary>
        /// Returns an input byte near currentIndex, with fallbacks so callers never index outside
        /// the array. Encode passes index = currentIndex - k for k from 1 to 4, always with the
        /// original input. Zero counts as out of range: position 3 with k = 3 asks for index 0 but
        /// receives array[2]. Position 5 with k = 2 receives array[3], as asked.
        /// </summary>
        private byte TryGetByte(int currentIndex, int index, byte[] array)
        {
            // Catches both negative and zero indexes, which occur at the first four positions
            // depending on k.
            if (index <= 0)
            {
                // Position 0 has no earlier byte, so a key byte is drawn instead. That means a
                // formula that reads a neighbour calls GetNextByte once more at position 0 than
                // elsewhere, which shifts every later draw.
                if (currentIndex == 0) return keyCode.GetNextByte();
                else return array[currentIndex - 1];
            }
            else
            {
                // A positive index inside the array returns that byte. An index at or past the end
                // falls back to the byte after the current one, or to the last byte when the
                // current position is the last. For a 5-byte array, index 7 from position 1 gives
                // array[2], and from position 4 gives array[4].
                if (index < array.Length) return array[index];
                else
                    if (currentIndex < array.Length - 1) return array[currentIndex + 1];
                    else return array[array.Length - 1];
            }
        }

        /// <summary>
        /// Maps a change byte and a position to a swap partner at most eight places away. It picks
        /// one of four tables by how much room lies on each side of the position. Each table's
        /// offsets are chosen so the result stays inside 0..length-1. Near the start only forward
        /// offsets are used, near the end only backward ones, and in short arrays only a single
        /// step.
        /// </summary>
        private int ChangeCode(byte rawCode, int index, int length)
        {
            // i1 is the number of positions before index, and i2 the number from index to the end,
            // counting index itself. With length 30 and index 25, i1 is 25 and i2 is 5, so the
            // backward-only branch applies.
            int i1 = index;
            int i2 = length - index;
            // Both sides have at least 11 positions, so offsets from -8 to +8 stay in range. index
            // ≥ 11 gives a lowest result of 3, and index ≤ length - 11 gives a highest of length -
            // 3.
            if (i1 > 10 && i2 > 10)
            {
                // Every byte value has a case, each returning a nonzero offset between -8 and +8,
                // so a position is never paired with itself here. With length 40 and index 20,
                // change byte 3 gives partner 26.
                switch (rawCode)
                {
                    case 0:
                        // Change bytes 0 and 2 both move back seven. The 256 inputs map onto at
                        // most sixteen offsets, so different change bytes often choose the same
                        // partner.
                        return index - 7;
                    case 1:
                        return index + 1;
                    case 2:
                        return index - 7;
                    case 3:
                        return index + 6;
                    case 4:
                        return index - 2;
                    case 5:
                        return index + 8;
                    case 6:
                        return index - 3;
                    case 7:
                        return index - 3;
                    case 8:
                        return index + 4;
                    case 9:
                        return index + 1;
                    case 10:
                        return index - 1;
                    case 11:
                        return index - 2;
                    case 12:
                        return index - 7;
                    case 13:
                        return index - 3;
                    case 14:
                        return index - 7;
                    case 15:
                        return index - 4;
                    case 16:
                        return index - 4;
                    case 17:
                        return index + 3;
                    case 18:
                        return index - 4;
                    case 19:
                        return index + 2;
                    case 20:
                        return index - 5;
                    case 21:
                        return index - 8;
                    case 22:
                        return index + 7;
                    case 23:
                        return index - 7;
                    case 24:
                        return index + 7;
                    case 25:
                        return index - 3;
                    case 26:
                        return index - 6;
                    case 27:
                        return index + 8;
                    case 28:
                        return index + 3;
                    case 29:
                        return index + 3;
                    case 30:
                        return index - 5;
                    case 31:
                        return index - 6;
                    case 32:
                        return index - 4;
                    case 33:
                        return index + 7;
                    case 34:
                        return index + 8;
                    case 35:
                        return index + 4;
                    case 36:
                        return index + 7;
                    case 37:
                        return index + 6;
                    case 38:
                        return index + 3;
                    case 39:
                        return index - 3;
                    case 40:
                        return index - 4;
                    case 41:
                        return index + 3;
                    case 42:
                        return index - 6;
                    case 43:
                        return index - 4;
                    case 44:
                        return index + 7;
                    case 45:
                        return index + 1;
                    case 46:
                        return index + 4;
                    case 47:
                        return index + 5;
                    case 48:
                        return index - 6;
                    case 49:
                        return index + 3;
                    case 50:
                        return index - 5;
                    case 51:
                        return index - 6;
                    case 52:
                        return index + 8;
                    case 53:
                        return index + 4;
                    case 54:
                        return index + 8;
                    case 55:
                        return index - 3;
                    case 56:
                        return index + 6;
                    case 57:
                        return index + 1;
                    case 58:
                        return index - 2;
                    case 59:
                        return index - 4;
                    case 60:
                        return index - 2;
                    case 61:
                        return index - 8;
                    case 62:
                        return index - 7;
                    case 63:
                        return index + 1;
                    case 64:
                        return index - 3;
                    case 65:
                        return index + 2;
                    case 66:
                        return index - 2;
                    case 67:
                        return index - 7;
                    case 68:
                        return index - 8;
                    case 69:
                        return index - 5;
                    case 70:
                        return index - 7;
                    case 71:
                        return index + 7;
                    case 72:
                        return index + 4;
                    case 73:
                        return index - 8;
                    case 74:
                        return index + 6;
                    case 75:
                        return index + 8;
                    case 76:
                        return index + 4;
                    case 77:
                        return index - 1;
                    case 78:
                        return index - 2;
                    case 79:
                        return index - 2;
                    case 80:
                        return index - 6;
                    case 81:
                        return index - 5;
                    case 82:
                        return index - 8;
                    case 83:
                        return index + 5;
                    case 84:
                        return index + 2;
                    case 85:
                        return index + 1;
                    case 86:
                        return index + 5;
                    case 87:
                        return index - 4;
                    case 88:
                        return index + 3;
                    case 89:
                        return index - 6;
                    case 90:
                        return index + 8;
                    case 91:
                        return index + 5;
                    case 92:
                        return index + 6;
                    case 93:
                        return index + 8;
                    case 94:
                        return index - 1;
                    case 95:
                        return index - 2;
                    case 96:
                        return index - 2;
                    case 97:
                        return index - 3;
                    case 98:
                        return index + 1;
                    case 99:
                        return index + 7;
                    case 100:
                        return index + 6;
                    case 101:
                        return index - 4;
                    case 102:
                        return index + 4;
                    case 103:
                        return index - 8;
                    case 104:
                        return index - 6;
                    case 105:
                        return index + 2;
                    case 106:
                        return index + 6;
                    case 107:
                        return index + 2;
                    case 108:
                        return index - 6;
                    case 109:
                        return index + 6;
                    case 110:
                        return index - 7;
                    case 111:
                        return index - 5;
                    case 112:
                        return index + 5;
                    case 113:
                        return index + 5;
                    case 114:
                        return index - 1;
                    case 115:
                        return index + 4;
                    case 116:
                        return index + 4;
                    case 117:
                        return index - 7;
                    case 118:
                        return index + 2;
                    case 119:
                        return index + 3;
                    case 120:
                        return index - 7;
                    case 121:
                        return index + 5;
                    case 122:
                        return index + 2;
                    case 123:
                        return index - 7;
                    case 124:
                        return index + 3;
                    case 125:
                        return index - 7;
                    case 126:
                        return index - 7;
                    case 127:
                        return index + 7;
                    case 128:
                        return index - 7;
                    case 129:
                        return index + 4;
                    case 130:
                        return index + 5;
                    case 131:
                        return index + 1;
                    case 132:
                        return index + 1;
                    case 133:
                        return index - 5;
                    case 134:
                        return index + 7;
                    case 135:
                        return index + 7;
                    case 136:
                        return index - 5;
                    case 137:
                        return index - 4;
                    case 138:
                        return index + 8;
                    case 139:
                        return index - 5;
                    case 140:
                        return index - 7;
                    case 141:
                        return index - 7;
                    case 142:
                        return index + 8;
                    case 143:
                        return index - 8;
                    case 144:
                        return index + 3;
                    case 145:
                        return index + 7;
                    case 146:
                        return index + 2;
                    case 147:
                        return index - 7;
                    case 148:
                        return index + 7;
                    case 149:
                        return index + 4;
                    case 150:
                        return index + 5;
                    case 151:
                        return index - 6;
                    case 152:
                        return index + 5;
                    case 153:
                        return index + 7;
                    case 154:
                        return index + 2;
                    case 155:
                        return index + 3;
                    case 156:
                        return index + 1;
                    case 157:
                        return index - 1;
                    case 158:
                        return index + 8;
                    case 159:
                        return index - 7;
                    case 160:
                        return index + 5;
                    case 161:
                        return index + 2;
                    case 162:
                        return index - 7;
                    case 163:
                        return index - 8;
                    case 164:
                        return index - 4;
                    case 165:
                        return index - 1;
                    case 166:
                        return index - 5;
                    case 167:
                        return index + 6;
                    case 168:
                        return index + 3;
                    case 169:
                        return index - 2;
                    case 170:
                        return index - 4;
                    case 171:
                        return index - 5;
                    case 172:
                        return index + 3;
                    case 173:
                        return index - 5;
                    case 174:
                        return index - 3;
                    case 175:
                        return index - 1;
                    case 176:
                        return index - 8;
                    case 177:
                        return index + 2;
                    case 178:
                        return index + 8;
                    case 179:
                        return index + 8;
                    case 180:
                        return index - 7;
                    case 181:
                        return index + 2;
                    case 182:
                        return index + 6;
                    case 183:
                        return index - 2;
                    case 184:
                        return index - 3;
                    case 185:
                        return index - 2;
                    case 186:
                        return index + 2;
                    case 187:
                        return index + 5;
                    case 188:
                        return index - 2;
                    case 189:
                        return index + 7;
                    case 190:
                        return index + 6;
                    case 191:
                        return index + 6;
                    case 192:
                        return index - 4;
                    case 193:
                        return index + 2;
                    case 194:
                        return index - 6;
                    case 195:
                        return index + 6;
                    case 196:
                        return index + 1;
                    case 197:
                        return index + 4;
                    case 198:
                        return index + 2;
                    case 199:
                        return index + 7;
                    case 200:
                        return index - 7;
                    case 201:
                        return index - 6;
                    case 202:
                        return index + 1;
                    case 203:
                        return index - 2;
                    case 204:
                        return index - 1;
                    case 205:
                        return index - 5;
                    case 206:
                        return index - 6;
                    case 207:
                        return index - 6;
                    case 208:
                        return index + 8;
                    case 209:
                        return index + 2;
                    case 210:
                        return index - 8;
                    case 211:
                        return index - 5;
                    case 212:
                        return index - 7;
                    case 213:
                        return index - 7;
                    case 214:
                        return index - 2;
                    case 215:
                        return index + 8;
                    case 216:
                        return index - 7;
                    case 217:
                        return index + 8;
                    case 218:
                        return index - 2;
                    case 219:
                        return index + 1;
                    case 220:
                        return index - 4;
                    case 221:
                        return index + 1;
                    case 222:
                        return index + 3;
                    case 223:
                        return index - 1;
                    case 224:
                        return index + 2;
                    case 225:
                        return index + 6;
                    case 226:
                        return index - 6;
                    case 227:
                        return index + 3;
                    case 228:
                        return index + 7;
                    case 229:
                        return index - 2;
                    case 230:
                        return index + 3;
                    case 231:
                        return index + 2;
                    case 232:
                        return index - 2;
                    case 233:
                        return index - 4;
                    case 234:
                        return index - 2;
                    case 235:
                        return index - 5;
                    case 236:
                        return index - 8;
                    case 237:
                        return index + 5;
                    case 238:
                        return index + 1;
                    case 239:
                        return index + 1;
                    case 240:
                        return index - 3;
                    case 241:
                        return index + 2;
                    case 242:
                        return index + 1;
                    case 243:
                        return index + 5;
                    case 244:
                        return index + 3;
                    case 245:
                        return index - 4;
                    case 246:
                        return index + 6;
                    case 247:
                        return index - 1;
                    case 248:
                        return index + 7;
                    case 249:
                        return index + 4;
                    case 250:
                        return index - 8;
                    case 251:
                        return index + 6;
                    case 252:
                        return index + 1;
                    case 253:
                        return index + 3;
                    case 254:
                        return index + 3;
                    case 255:
                        // Last case of the two-sided table, so no byte value reaches the method's
                        // final return from this branch.
                        return index - 6;
                }
            }
            else if (i1 > 10)
            {
                // Reached near the end, where fewer than 11 positions remain but index is at least
                // 11. Every offset is negative, 1 to 8, so the partner lies behind index and is at
                // least 3. With length 30 and index 25, change byte 0 gives 21.
                switch (rawCode)
                {
                    case 0:
                        // Backward offsets only, so a byte near the end is always exchanged with
                        // one from earlier in the array.
                        return index - 4;
                    case 1:
                        return index - 1;
                    case 2:
                        return index - 2;
                    case 3:
                        return index - 8;
                    case 4:
                        return index - 7;
                    case 5:
                        return index - 3;
                    case 6:
                        return index - 1;
                    case 7:
                        return index - 1;
                    case 8:
                        return index - 3;
                    case 9:
                        return index - 6;
                    case 10:
                        return index - 5;
                    case 11:
                        return index - 2;
                    case 12:
                        return index - 6;
                    case 13:
                        return index - 5;
                    case 14:
                        return index - 7;
                    case 15:
                        return index - 1;
                    case 16:
                        return index - 4;
                    case 17:
                        return index - 5;
                    case 18:
                        return index - 8;
                    case 19:
                        return index - 5;
                    case 20:
                        return index - 5;
                    case 21:
                        return index - 6;
                    case 22:
                        return index - 5;
                    case 23:
                        return index - 8;
                    case 24:
                        return index - 8;
                    case 25:
                        return index - 5;
                    case 26:
                        return index - 8;
                    case 27:
                        return index - 1;
                    case 28:
                        return index - 3;
                    case 29:
                        return index - 5;
                    case 30:
                        return index - 8;
                    case 31:
                        return index - 4;
                    case 32:
                        return index - 1;
                    case 33:
                        return index - 2;
                    case 34:
                        return index - 2;
                    case 35:
                        return index - 1;
                    case 36:
                        return index - 1;
                    case 37:
                        return index - 8;
                    case 38:
                        return index - 3;
                    case 39:
                        return index - 3;
                    case 40:
                        return index - 6;
                    case 41:
                        return index - 4;
                    case 42:
                        return index - 5;
                    case 43:
                        return index - 4;
                    case 44:
                        return index - 4;
                    case 45:
                        return index - 4;
                    case 46:
                        return index - 1;
                    case 47:
                        return index - 5;
                    case 48:
                        return index - 1;
                    case 49:
                        return index - 2;
                    case 50:
                        return index - 2;
                    case 51:
                        return index - 5;
                    case 52:
                        return index - 7;
                    case 53:
                        return index - 1;
                    case 54:
                        return index - 1;
                    case 55:
                        return index - 6;
                    case 56:
                        return index - 4;
                    case 57:
                        return index - 3;
                    case 58:
                        return index - 1;
                    case 59:
                        return index - 2;
                    case 60:
                        return index - 3;
                    case 61:
                        return index - 1;
                    case 62:
                        return index - 6;
                    case 63:
                        return index - 7;
                    case 64:
                        return index - 6;
                    case 65:
                        return index - 1;
                    case 66:
                        return index - 2;
                    case 67:
                        return index - 4;
                    case 68:
                        return index - 4;
                    case 69:
                        return index - 6;
                    case 70:
                        return index - 8;
                    case 71:
                        return index - 4;
                    case 72:
                        return index - 2;
                    case 73:
                        return index - 5;
                    case 74:
                        return index - 8;
                    case 75:
                        return index - 1;
                    case 76:
                        return index - 2;
                    case 77:
                        return index - 2;
                    case 78:
                        return index - 4;
                    case 79:
                        return index - 5;
                    case 80:
                        return index - 5;
                    case 81:
                        return index - 4;
                    case 82:
                        return index - 1;
                    case 83:
                        return index - 1;
                    case 84:
                        return index - 3;
                    case 85:
                        return index - 3;
                    case 86:
                        return index - 5;
                    case 87:
                        return index - 8;
                    case 88:
                        return index - 2;
                    case 89:
                        return index - 5;
                    case 90:
                        return index - 6;
                    case 91:
                        return index - 7;
                    case 92:
                        return index - 8;
                    case 93:
                        return index - 1;
                    case 94:
                        return index - 1;
                    case 95:
                        return index - 6;
                    case 96:
                        return index - 6;
                    case 97:
                        return index - 7;
                    case 98:
                        return index - 6;
                    case 99:
                        return index - 3;
                    case 100:
                        return index - 2;
                    case 101:
                        return index - 6;
                    case 102:
                        return index - 1;
                    case 103:
                        return index - 3;
                    case 104:
                        return index - 3;
                    case 105:
                        return index - 7;
                    case 106:
                        return index - 3;
                    case 107:
                        return index - 3;
                    case 108:
                        return index - 1;
                    case 109:
                        return index - 8;
                    case 110:
                        return index - 4;
                    case 111:
                        return index - 3;
                    case 112:
                        return index - 7;
                    case 113:
                        return index - 4;
                    case 114:
                        return index - 6;
                    case 115:
                        return index - 8;
                    case 116:
                        return index - 1;
                    case 117:
                        return index - 5;
                    case 118:
                        return index - 4;
                    case 119:
                        return index - 4;
                    case 120:
                        return index - 4;
                    case 121:
                        return index - 2;
                    case 122:
                        return index - 3;
                    case 123:
                        return index - 8;
                    case 124:
                        return index - 1;
                    case 125:
                        return index - 2;
                    case 126:
                        return index - 4;
                    case 127:
                        return index - 2;
                    case 128:
                        return index - 5;
                    case 129:
                        return index - 3;
                    case 130:
                        return index - 3;
                    case 131:
                        return index - 4;
                    case 132:
                        return index - 5;
                    case 133:
                        return index - 2;
                    case 134:
                        return index - 3;
                    case 135:
                        return index - 7;
                    case 136:
                        return index - 3;
                    case 137:
                        return index - 6;
                    case 138:
                        return index - 7;
                    case 139:
                        return index - 5;
                    case 140:
                        return index - 8;
                    case 141:
                        return index - 3;
                    case 142:
                        return index - 7;
                    case 143:
                        return index - 2;
                    case 144:
                        return index - 1;
                    case 145:
                        return index - 4;
                    case 146:
                        return index - 8;
                    case 147:
                        return index - 5;
                    case 148:
                        return index - 3;
                    case 149:
                        return index - 1;
                    case 150:
                        return index - 6;
                    case 151:
                        return index - 2;
                    case 152:
                        return index - 4;
                    case 153:
                        return index - 3;
                    case 154:
                        return index - 7;
                    case 155:
                        return index - 8;
                    case 156:
                        return index - 4;
                    case 157:
                        return index - 2;
                    case 158:
                        return index - 2;
                    case 159:
                        return index - 1;
                    case 160:
                        return index - 4;
                    case 161:
                        return index - 2;
                    case 162:
                        return index - 6;
                    case 163:
                        return index - 7;
                    case 164:
                        return index - 5;
                    case 165:
                        return index - 1;
                    case 166:
                        return index - 6;
                    case 167:
                        return index - 6;
                    case 168:
                        return index - 1;
                    case 169:
                        return index - 8;
                    case 170:
                        return index - 6;
                    case 171:
                        return index - 3;
                    case 172:
                        return index - 7;
                    case 173:
                        return index - 7;
                    case 174:
                        return index - 4;
                    case 175:
                        return index - 2;
                    case 176:
                        return index - 4;
                    case 177:
                        return index - 1;
                    case 178:
                        return index - 7;
                    case 179:
                        return index - 6;
                    case 180:
                        return index - 3;
                    case 181:
                        return index - 8;
                    case 182:
                        return index - 8;
                    case 183:
                        return index - 5;
                    case 184:
                        return index - 6;
                    case 185:
                        return index - 2;
                    case 186:
                        return index - 8;
                    case 187:
                        return index - 2;
                    case 188:
                        return index - 3;
                    case 189:
                        return index - 4;
                    case 190:
                        return index - 4;
                    case 191:
                        return index - 1;
                    case 192:
                        return index - 5;
                    case 193:
                        return index - 7;
                    case 194:
                        return index - 2;
                    case 195:
                        return index - 7;
                    case 196:
                        return index - 6;
                    case 197:
                        return index - 1;
                    case 198:
                        return index - 5;
                    case 199:
                        return index - 8;
                    case 200:
                        return index - 6;
                    case 201:
                        return index - 2;
                    case 202:
                        return index - 4;
                    case 203:
                        return index - 4;
                    case 204:
                        return index - 4;
                    case 205:
                        return index - 4;
                    case 206:
                        return index - 4;
                    case 207:
                        return index - 5;
                    case 208:
                        return index - 7;
                    case 209:
                        return index - 6;
                    case 210:
                        return index - 5;
                    case 211:
                        return index - 3;
                    case 212:
                        return index - 4;
                    case 213:
                        return index - 4;
                    case 214:
                        return index - 7;
                    case 215:
                        return index - 4;
                    case 216:
                        return index - 2;
                    case 217:
                        return index - 2;
                    case 218:
                        return index - 2;
                    case 219:
                        return index - 3;
                    case 220:
                        return index - 1;
                    case 221:
                        return index - 4;
                    case 222:
                        return index - 4;
                    case 223:
                        return index - 6;
                    case 224:
                        return index - 5;
                    case 225:
                        return index - 5;
                    case 226:
                        return index - 6;
                    case 227:
                        return index - 8;
                    case 228:
                        return index - 6;
                    case 229:
                        return index - 6;
                    case 230:
                        return index - 5;
                    case 231:
                        return index - 4;
                    case 232:
                        return index - 5;
                    case 233:
                        return index - 7;
                    case 234:
                        return index - 1;
                    case 235:
                        return index - 1;
                    case 236:
                        return index - 4;
                    case 237:
                        return index - 4;
                    case 238:
                        return index - 1;
                    case 239:
                        return index - 3;
                    case 240:
                        return index - 7;
                    case 241:
                        return index - 4;
                    case 242:
                        return index - 4;
                    case 243:
                        return index - 6;
                    case 244:
                        return index - 8;
                    case 245:
                        return index - 1;
                    case 246:
                        return index - 6;
                    case 247:
                        return index - 1;
                    case 248:
                        return index - 8;
                    case 249:
                        return index - 6;
                    case 250:
                        return index - 5;
                    case 251:
                        return index - 4;
                    case 252:
                        return index - 7;
                    case 253:
                        return index - 2;
                    case 254:
                        return index - 7;
                    // Covers the one value without its own case, 255, so this table also returns
                    // for every change byte.
                    default:
                        return index - 2;
                }
            }
            else if (i2 > 10)
            {
                // Reached near the start, where index is at most 10 but at least 11 positions
                // remain from it. Every offset is positive, 1 to 8, and index + 8 ≤ length - 3
                // keeps the partner in range. With length 30 and index 4, change byte 1 gives 12.
                switch (rawCode)
                {
                    case 0:
                        // Forward offsets only, so position 0, which takes this branch whenever
                        // the input is longer than ten bytes, always gets a partner ahead of it.
                        return index + 3;
                    case 1:
                        return index + 8;
                    case 2:
                        return index + 1;
                    case 3:
                        return index + 7;
                    case 4:
                        return index + 3;
                    case 5:
                        return index + 1;
                    case 6:
                        return index + 1;
                    case 7:
                        return index + 3;
                    case 8:
                        return index + 7;
                    case 9:
                        return index + 4;
                    case 10:
                        return index + 7;
                    case 11:
                        return index + 8;
                    case 12:
                        return index + 5;
                    case 13:
                        return index + 3;
                    case 14:
                        return index + 7;
                    case 15:
                        return index + 3;
                    case 16:
                        return index + 3;
                    case 17:
                        return index + 2;
                    case 18:
                        return index + 7;
                    case 19:
                        return index + 2;
                    case 20:
                        return index + 4;
                    case 21:
                        return index + 6;
                    case 22:
                        return index + 4;
                    case 23:
                        return index + 3;
                    case 24:
                        return index + 5;
                    case 25:
                        return index + 3;
                    case 26:
                        return index + 5;
                    case 27:
                        return index + 7;
                    case 28:
                        return index + 3;
                    case 29:
                        return index + 6;
                    case 30:
                        return index + 7;
                    case 31:
                        return index + 7;
                    case 32:
                        return index + 4;
                    case 33:
                        return index + 6;
                    case 34:
                        return index + 5;
                    case 35:
                        return index + 3;
                    case 36:
                        return index + 6;
                    case 37:
                        return index + 3;
                    case 38:
                        return index + 1;
                    case 39:
                        return index + 6;
                    case 40:
                        return index + 2;
                    case 41:
                        return index + 6;
                    case 42:
                        return index + 1;
                    case 43:
                        return index + 1;
                    case 44:
                        return index + 3;
                    case 45:
                        return index + 3;
                    case 46:
                        return index + 6;
                    case 47:
                        return index + 3;
                    case 48:
                        return index + 4;
                    case 49:
                        return index + 7;
                    case 50:
                        return index + 4;
                    case 51:
                        return index + 3;
                    case 52:
                        return index + 8;
                    case 53:
                        return index + 7;
                    case 54:
                        return index + 1;
                    case 55:
                        return index + 5;
                    case 56:
                        return index + 5;
                    case 57:
                        return index + 7;
                    case 58:
                        return index + 3;
                    case 59:
                        return index + 8;
                    case 60:
                        return index + 5;
                    case 61:
                        return index + 3;
                    case 62:
                        return index + 1;
                    case 63:
                        return index + 2;
                    case 64:
                        return index + 6;
                    case 65:
                        return index + 1;
                    case 66:
                        return index + 4;
                    case 67:
                        return index + 7;
                    case 68:
                        return index + 6;
                    case 69:
                        return index + 4;
                    case 70:
                        return index + 6;
                    case 71:
                        return index + 1;
                    case 72:
                        return index + 1;
                    case 73:
                        return index + 2;
                    case 74:
                        return index + 1;
                    case 75:
                        return index + 6;
                    case 76:
                        return index + 6;
                    case 77:
                        return index + 4;
                    case 78:
                        return index + 8;
                    case 79:
                        return index + 2;
                    case 80:
                        return index + 6;
                    case 81:
                        return index + 2;
                    case 82:
                        return index + 4;
                    case 83:
                        return index + 5;
                    case 84:
                        return index + 2;
                    case 85:
                        return index + 5;
                    case 86:
                        return index + 7;
                    case 87:
                        return index + 6;
                    case 88:
                        return index + 5;
                    case 89:
                        return index + 1;
                    case 90:
                        return index + 7;
                    case 91:
                        return index + 8;
                    case 92:
                        return index + 1;
                    case 93:
                        return index + 2;
                    case 94:
                        return index + 1;
                    case 95:
                        return index + 7;
                    case 96:
                        return index + 6;
                    case 97:
                        return index + 7;
                    case 98:
                        return index + 3;
                    case 99:
                        return index + 3;
                    case 100:
                        return index + 8;
                    case 101:
                        return index + 7;
                    case 102:
                        return index + 5;
                    case 103:
                        return index + 8;
                    case 104:
                        return index + 2;
                    case 105:
                        return index + 4;
                    case 106:
                        return index + 2;
                    case 107:
                        return index + 7;
                    case 108:
                        return index + 7;
                    case 109:
                        return index + 4;
                    case 110:
                        return index + 7;
                    case 111:
                        return index + 2;
                    case 112:
                        return index + 7;
                    case 113:
                        return index + 1;
                    case 114:
                        return index + 2;
                    case 115:
                        return index + 3;
                    case 116:
                        return index + 7;
                    case 117:
                        return index + 5;
                    case 118:
                        return index + 1;
                    case 119:
                        return index + 2;
                    case 120:
                        return index + 2;
                    case 121:
                        return index + 7;
                    case 122:
                        return index + 2;
                    case 123:
                        return index + 6;
                    case 124:
                        return index + 6;
                    case 125:
                        return index + 6;
                    case 126:
                        return index + 1;
                    case 127:
                        return index + 7;
                    case 128:
                        return index + 1;
                    case 129:
                        return index + 2;
                    case 130:
                        return index + 8;
                    case 131:
                        return index + 8;
                    case 132:
                        return index + 1;
                    case 133:
                        return index + 5;
                    case 134:
                        return index + 3;
                    case 135:
                        return index + 7;
                    case 136:
                        return index + 6;
                    case 137:
                        return index + 5;
                    case 138:
                        return index + 3;
                    case 139:
                        return index + 6;
                    case 140:
                        return index + 3;
                    case 141:
                        return index + 1;
                    case 142:
                        return index + 7;
                    case 143:
                        return index + 2;
                    case 144:
                        return index + 3;
                    case 145:
                        return index + 6;
                    case 146:
                        return index + 1;
                    case 147:
                        return index + 8;
                    case 148:
                        return index + 8;
                    case 149:
                        return index + 6;
                    case 150:
                        return index + 8;
                    case 151:
                        return index + 2;
                    case 152:
                        return index + 6;
                    case 153:
                        return index + 2;
                    case 154:
                        return index + 2;
                    case 155:
                        return index + 1;
                    case 156:
                        return index + 6;
                    case 157:
                        return index + 8;
                    case 158:
                        return index + 2;
                    case 159:
                        return index + 4;
                    case 160:
                        return index + 4;
                    case 161:
                        return index + 3;
                    case 162:
                        return index + 6;
                    case 163:
                        return index + 6;
                    case 164:
                        return index + 5;
                    case 165:
                        return index + 8;
                    case 166:
                        return index + 1;
                    case 167:
                        return index + 3;
                    case 168:
                        return index + 6;
                    case 169:
                        return index + 4;
                    case 170:
                        return index + 6;
                    case 171:
                        return index + 3;
                    case 172:
                        return index + 2;
                    case 173:
                        return index + 4;
                    case 174:
                        return index + 7;
                    case 175:
                        return index + 2;
                    case 176:
                        return index + 8;
                    case 177:
                        return index + 1;
                    case 178:
                        return index + 3;
                    case 179:
                        return index + 1;
                    case 180:
                        return index + 6;
                    case 181:
                        return index + 1;
                    case 182:
                        return index + 8;
                    case 183:
                        return index + 4;
                    case 184:
                        return index + 2;
                    case 185:
                        return index + 6;
                    case 186:
                        return index + 2;
                    case 187:
                        return index + 8;
                    case 188:
                        return index + 4;
                    case 189:
                        return index + 2;
                    case 190:
                        return index + 2;
                    case 191:
                        return index + 6;
                    case 192:
                        return index + 3;
                    case 193:
                        return index + 8;
                    case 194:
                        return index + 2;
                    case 195:
                        return index + 8;
                    case 196:
                        return index + 3;
                    case 197:
                        return index + 2;
                    case 198:
                        return index + 6;
                    case 199:
                        return index + 3;
                    case 200:
                        return index + 5;
                    case 201:
                        return index + 7;
                    case 202:
                        return index + 2;
                    case 203:
                        return index + 5;
                    case 204:
                        return index + 8;
                    case 205:
                        return index + 6;
                    case 206:
                        return index + 1;
                    case 207:
                        return index + 3;
                    case 208:
                        return index + 3;
                    case 209:
                        return index + 1;
                    case 210:
                        return index + 1;
                    case 211:
                        return index + 6;
                    case 212:
                        return index + 5;
                    case 213:
                        return index + 2;
                    case 214:
                        return index + 7;
                    case 215:
                        return index + 4;
                    case 216:
                        return index + 4;
                    case 217:
                        return index + 3;
                    case 218:
                        return index + 4;
                    case 219:
                        return index + 7;
                    case 220:
                        return index + 7;
                    case 221:
                        return index + 2;
                    case 222:
                        return index + 7;
                    case 223:
                        return index + 4;
                    case 224:
                        return index + 3;
                    case 225:
                        return index + 8;
                    case 226:
                        return index + 1;
                    case 227:
                        return index + 3;
                    case 228:
                        return index + 2;
                    case 229:
                        return index + 8;
                    case 230:
                        return index + 7;
                    case 231:
                        return index + 7;
                    case 232:
                        return index + 4;
                    case 233:
                        return index + 1;
                    case 234:
                        return index + 4;
                    case 235:
                        return index + 7;
                    case 236:
                        return index + 7;
                    case 237:
                        return index + 3;
                    case 238:
                        return index + 4;
                    case 239:
                        return index + 5;
                    case 240:
                        return index + 6;
                    case 241:
                        return index + 7;
                    case 242:
                        return index + 5;
                    case 243:
                        return index + 4;
                    case 244:
                        return index + 2;
                    case 245:
                        return index + 5;
                    case 246:
                        return index + 2;
                    case 247:
                        return index + 1;
                    case 248:
                        return index + 1;
                    case 249:
                        return index + 7;
                    case 250:
                        return index + 4;
                    case 251:
                        return index + 1;
                    case 252:
                        return index + 6;
                    case 253:
                        return index + 7;
                    case 254:
                        return index + 5;
                    case 255:
                        // Last forward case; the switch covers every byte value, so this branch
                        // never falls through to the final return.
                        return index + 4;
                }
            }
            else if (i2 > 1 && i1 > 0)
            {
                // Only short arrays reach this branch, where neither end has 11 positions of room.
                // The top bit of the change byte picks one step back or one forward. i1 > 0 makes
                // index - 1 valid and i2 > 1 makes index + 1 valid. For length 11 and index 5,
                // values 0 to 127 give 4 and 128 to 255 give 6.
                if (rawCode < 128)
                {
                    return index - 1;
                }
                else
                {
                    return index + 1;
                }
            }
            else
            {
                // Covers index 0 when fewer than 11 bytes remain, or the last position when no
                // other branch applies. In Encode, which needs more than ten bytes, that happens
                // only at index 10 of an 11-byte array, whose byte is then exchanged with position
                // 0.
                return 0;
            }
            // A switch statement without a default label counts as able to complete in C#, even
            // when a case exists for every byte value. The first and third switches therefore need
            // this return after the chain to satisfy the rule that all paths return.
            return 0;
        }
    }
}

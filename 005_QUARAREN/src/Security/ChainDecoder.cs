/*
 * Transforms a byte array using tables built from a KeyCode and further values drawn from that
 * same KeyCode. SetKeyCode draws bytes to build a rotation table (cBox), a shifted substitution
 * table (sBox) and its reverse lookup (reSBox), and it stores the KeyCode for later use. Encode
 * copies the input and, at High or Medium level for inputs longer than ten bytes, runs a swap pass
 * from the last position to the first, pairing positions through ChangeCode. A per-byte pass then
 * undoes a double sBox step and applies one of many key-selected formulas, with the choice at High
 * and Medium chained through the previous output byte. Those formulas read already-processed
 * neighbours through TryGetByte, and the number and order of KeyCode calls shape the result, so
 * the steps must run in the order written.
 */
using System;

namespace QUARAREN.Security
{
    /// <summary>
    /// Holds the KeyCode and the three 256-entry tables built from it. SetKeyCode replaces all four
    /// together, and Encode and TryGetByte only read the tables, so the tables stay matched to the
    /// stored KeyCode until SetKeyCode runs again. The level read from the base class at SetKeyCode
    /// time decides how the tables are built, and the level read during Encode decides which stages
    /// run, so the two should agree.
    /// </summary>
    public class ChainDecoder : SecurityEncoder
    {
        /// <summary>
        /// Shared by SetKeyCode, Encode and TryGetByte. Every value taken during table building,
        /// shuffling and per-byte work comes from this one object, so the calls across the three
        /// methods form a single ordered sequence. Inserting, removing or reordering any
        /// GetNextByte or GetNextChangeByte call changes what every later call receives, if KeyCode
        /// hands out values in sequence.
        /// </summary>
        private KeyCode keyCode;
        /// <summary>
        /// Rotation table. After SetKeyCode, cBox[x] equals x minus the first drawn byte c, modulo
        /// 256. With c = 5, cBox[5] is 0, cBox[4] is 255 and cBox[200] is 195. Because it is a
        /// rotation, each of the 256 inputs maps to a distinct output, and applying it twice
        /// subtracts 2c.
        /// </summary>
        private Byte[] cBox;
        /// <summary>
        /// Copy of baseSBox with a key-derived amount added to every entry modulo 256. The amount
        /// is the sum of two, four or six drawn bytes, depending on the level at SetKeyCode time.
        /// Encode indexes it with neighbour values, key bytes and fixed positions, and at High
        /// level it also uses sBox to choose the formula.
        /// </summary>
        private Byte[] sBox;
        /// <summary>
        /// Reverse lookup for sBox. reSBox[sBox[b]] gives b back whenever sBox holds no repeated
        /// value. Encode applies it twice at the start of each High or Medium byte, before the
        /// selected formula runs.
        /// </summary>
        private Byte[] reSBox;
        /// <summary>
        /// Fixed starting table that is never modified. SetKeyCode clones it before shifting, so
        /// rebuilding with another key always starts from these same values rather than from a
        /// previously shifted copy.
        /// </summary>
        private readonly Byte[] baseSBox = new Byte[] {
        0x49,0x01,0x43,0x6E,0xB1,0x63,0x91,0x0E,0xB2,0x99,0xF6,0x29,0xA2,0x1F,0x9C,0x51,
        0x3C,0x82,0x48,0xD6,0x4C,0x35,0x33,0xFC,0x27,0xD2,0xAD,0x6A,0x60,0xD4,0x59,0xCC,
        0xE9,0x2E,0xA5,0xBF,0xFB,0xDB,0x71,0xCE,0x6F,0xFE,0x89,0x90,0x54,0x81,0x1B,0x0C,
        0xE7,0x62,0x9E,0xCB,0x0F,0xE4,0xA3,0xC4,0x5D,0x3F,0x73,0x79,0xDC,0x56,0x11,0x3A,
        0x08,0xDD,0x37,0xA9,0x6B,0x7E,0x2B,0x4F,0xED,0x88,0x4B,0x31,0xD9,0xB0,0x52,0xE0,
        0x1D,0xEC,0x8E,0x07,0xB6,0x87,0x95,0x94,0x66,0x05,0x2F,0x12,0xB9,0xFD,0xD7,0xA6,
        0xF3,0x41,0xA0,0x2C,0x0D,0x30,0x10,0xBD,0x38,0xCA,0x23,0x9D,0x65,0x80,0xB5,0x44,
        0x4A,0x83,0x22,0x70,0x20,0x46,0x5F,0x9B,0x67,0xF7,0xB8,0x97,0xA8,0xCD,0x53,0x3D,
        0x5B,0xE2,0xEB,0x06,0x9F,0x9A,0x76,0xD8,0xFF,0xBC,0xB4,0x84,0xB3,0xA1,0x5A,0xDA,
        0x92,0xC0,0xF1,0x45,0x0B,0x57,0x32,0xF5,0x36,0x74,0x47,0xAB,0x7C,0x40,0x7B,0xAE,
        0xC5,0xDE,0x8F,0x14,0x5E,0xC6,0xF2,0xAF,0xE6,0x15,0x6C,0xC8,0x1C,0xF4,0xEE,0xE1,
        0x00,0x28,0x7A,0x96,0x26,0xC3,0x69,0x8C,0x09,0x6D,0xD1,0x7F,0x93,0x13,0x19,0x17,
        0xD5,0x8D,0xE5,0x78,0x21,0xEA,0x58,0xC2,0xF9,0xB7,0x03,0x34,0x42,0xBB,0xE3,0xCF,
        0x2A,0x3E,0x39,0x98,0x77,0x55,0xD3,0x1A,0x3B,0xAA,0xFA,0xBE,0x24,0xA7,0x18,0x2D,
        0xD0,0xBA,0x72,0x4E,0x50,0xF0,0xC7,0x5C,0x02,0x16,0x7D,0xAC,0x0A,0x8B,0xEF,0x1E,
        0x64,0xC1,0x61,0xE8,0x85,0xA4,0x68,0x25,0x8A,0x86,0xDF,0x04,0x75,0xF8,0x4D,0xC9 };

        /// <summary>
        /// The base constructor runs before this body, so whatever SecurityLevel the base derives
        /// from defaultSecurityLevel is already in place when SetKeyCode reads it. That level
        /// decides how many key bytes are drawn into sBox. Both keys go into a fresh KeyCode that
        /// is handed straight to SetKeyCode, so a new instance has its tables built before Encode
        /// can be called.
        /// </summary>
        public ChainDecoder(Byte[] passwordKey, Byte[] additionalKey, SecurityLevel defaultSecurityLevel) : base(defaultSecurityLevel)
        {
            SetKeyCode(new KeyCode(passwordKey, additionalKey));
        }

        /// <summary>
        /// Rebuilds cBox, sBox and reSBox from the given KeyCode and keeps the KeyCode for Encode.
        /// It draws two bytes at Low level. Any level other than Low draws four, and High draws two
        /// more for six. The level in force at this call therefore fixes both the table contents
        /// and how far the KeyCode has advanced when Encode starts. If the level changes later, the
        /// tables stay as built here until this method runs again.
        /// </summary>
        public void SetKeyCode(KeyCode keyCode)
        {
            // Stored before any draw, so the draws below and every later Encode draw come from the
            // same object.
            this.keyCode = keyCode;
            // The first drawn byte c sets the rotation. The loop stores i at position i + c, which
            // makes cBox[x] equal x - c modulo 256.
            Byte changeIndexByte = keyCode.GetNextByte();
            cBox = new Byte[256];
            for (int i = 0; i < 256; i++)
            {
                // The Byte cast wraps the index, so with c = 10 the value 250 lands at position 4
                // (260 - 256) instead of running past the end. Every position is written exactly
                // once, because i + c modulo 256 takes each of the 256 values once as i runs from
                // 0 to 255.
                cBox[(Byte)(i + changeIndexByte)] = (Byte)i;
            }

            // Cloning keeps baseSBox intact. Shifting baseSBox itself would make each later
            // SetKeyCode call stack its shift on top of the previous one.
            sBox = (Byte[])baseSBox.Clone();
            // The second drawn byte is the first shift applied at every level, including Low.
            changeIndexByte = keyCode.GetNextByte();
            for (int i = 0; i < 256; i++)
            {
                // Each pass adds one drawn byte to every entry with wraparound, so successive
                // passes add up. Passes of 100 and 200 turn an entry of 16 into (16 + 100 + 200)
                // mod 256 = 60. Adding the same amount to every entry keeps equal entries equal
                // and distinct entries distinct, which is what reSBox relies on.
                sBox[i] = (Byte)(sBox[i] + changeIndexByte);
            }

            // The test is against Low rather than for Medium. Any level other than Low gets these
            // two extra passes, and only High gets the final two below.
            if (SecurityLevel != SecurityLevel.Low)
            {
                // Drawn only above Low, so the number of bytes consumed here differs by level.
                // That difference shifts every value Encode later takes from keyCode.
                changeIndexByte = keyCode.GetNextByte();
                for (int i = 0; i < 256; i++)
                {
                    sBox[i] = (Byte)(sBox[i] + changeIndexByte);
                }

                // The fourth draw and second extra shift. Its order relative to the third does not
                // change sBox, since additions commute, but it still advances keyCode.
                changeIndexByte = keyCode.GetNextByte();
                for (int i = 0; i < 256; i++)
                {
                    sBox[i] = (Byte)(sBox[i] + changeIndexByte);
                }

                // Two further passes for High only, bringing the total drawn in this method to
                // six.
                if (SecurityLevel == SecurityLevel.High)
                {
                    // Fifth draw; like the others it adds the same amount to every entry.
                    changeIndexByte = keyCode.GetNextByte();
                    for (int i = 0; i < 256; i++)
                    {
                        sBox[i] = (Byte)(sBox[i] + changeIndexByte);
                    }

                    // Sixth and last draw in this method at High level. After it, keyCode is
                    // positioned for Encode's first draw.
                    changeIndexByte = keyCode.GetNextByte();
                    for (int i = 0; i < 256; i++)
                    {
                        sBox[i] = (Byte)(sBox[i] + changeIndexByte);
                    }
                }
            }

            // Built last, after every shift, so it reverses the final sBox. Building it earlier
            // would reverse a partly shifted table and break the double lookup in Encode.
            reSBox = new byte[256];
            // A Byte counter cannot exceed 255, so a condition such as B <= 255 would never become
            // false and the loop would not end. The loop therefore runs without a condition and
            // breaks after handling 255, covering all 256 entries exactly once.
            for (Byte B = 0; ; B++)
            {
                // Writes b at the position named by sBox[b]. If two positions of sBox held the
                // same value, the later one would overwrite the earlier, and some reSBox entries
                // would stay 0.
                reSBox[sBox[B]] = B;
                if (B == 255) break;
            }
        }

        /// <summary>
        /// Returns a new array of the same length and never writes to the argument. A null argument
        /// fails at its Length. Work runs in two stages: an optional swap pass, then a per-byte
        /// pass whose formulas depend on the level. Encode never calls SetKeyCode, so whatever
        /// state keyCode holds after one call is where the next call begins, while lastByte
        /// restarts at 0 on every call.
        /// </summary>
        public override Byte[] Encode(Byte[] bytesToDecode)
        {
            // Both stages work in place on this copy. An empty input yields an empty array, skips
            // both loops and draws nothing from keyCode.
            Byte[] newBytes = new Byte[bytesToDecode.Length];
            for (int i = 0; i < bytesToDecode.Length; i++)
            {
                newBytes[i] = bytesToDecode[i];
            }

            // Inputs of ten bytes or fewer skip the swap pass at every level, and Low skips it at
            // any length. At eleven bytes and up, ChangeCode can always find partners inside the
            // array. Its short-array rule still covers positions within ten of both ends, as in an
            // 11-byte input where position 0 uses the forward table and positions 1 to 10 use the
            // one-step rule.
            if (bytesToDecode.Length > 10)
            {
                int index;
                int changeBytesLength;
                Byte[] changeBytes;
                Byte tempByte;
                int j;

                // High shuffles every position, one change code per position.
                if (SecurityLevel == SecurityLevel.High)
                {
                    // index holds the length n here, not a position; ChangeCode needs n to know
                    // how close each position is to the end.
                    index = newBytes.Length;
                    changeBytes = new byte[index];
                    for (j = 0; j < changeBytes.Length; j++)
                    {
                        // All n change codes are drawn before any swap, one per position and in
                        // position order, even though the swaps below run backward. Drawing them
                        // inside the swap loop instead would pair each position with a different
                        // code.
                        changeBytes[j] = keyCode.GetNextChangeByte();
                    }

                    // Visits positions from the last down to the first, swapping each with the
                    // partner ChangeCode returns. Swaps that share a position do not commute, so
                    // running this loop forward would give a different arrangement. Example with n
                    // = 30 and j = 20: up is 20 and down is 10, so the code picks from the
                    // backward-only table and the partner lies one to eight places lower.
                    for (j = index - 1; j >= 0; j--)
                    {
                        tempByte = newBytes[j];
                        // For every case listed in ChangeCode, the result stays within 0 to n - 1.
                        // Inner positions move at most eight places, and positions near both ends
                        // move by one or go to 0.
                        int changeIndex = ChangeCode(changeBytes[j], j, index);
                        newBytes[j] = newBytes[changeIndex];
                        // Example with n = 11 and j = 10: up is 10 and down is 1, so ChangeCode
                        // returns 0, and the last byte trades places with the first.
                        newBytes[changeIndex] = tempByte;
                    }
                }
                else if (SecurityLevel == SecurityLevel.Medium)
                {
                    // Medium shuffles only every third position counting from 0. It starts at the
                    // highest multiple of three below n, and one change code is drawn per visited
                    // position.
                    index = newBytes.Length;
                    // Example for n = 11 (remainder 2): start at 9, draw 11 / 3 + 1 = 4 codes, and
                    // visit 9, 6, 3 and 0, using codes 3, 2, 1 and 0.
                    if (index % 3 == 2)
                    {
                        changeBytesLength = index - 2;
                        changeBytes = new byte[index / 3 + 1];
                        for (j = 0; j < changeBytes.Length; j++)
                        {
                            changeBytes[j] = keyCode.GetNextChangeByte();
                        }
                    }
                    else if (index % 3 == 1)
                    {
                        // Example for n = 13 (remainder 1): start at 12, draw 13 / 3 + 1 = 5
                        // codes, and visit 12, 9, 6, 3 and 0.
                        changeBytesLength = index - 1;
                        changeBytes = new byte[index / 3 + 1];
                        for (j = 0; j < changeBytes.Length; j++)
                        {
                            changeBytes[j] = keyCode.GetNextChangeByte();
                        }
                    }
                    else
                    {
                        // Example for n = 12 (remainder 0): start at 9, because position 12 is
                        // past the end. Draw 12 / 3 = 4 codes and visit 9, 6, 3 and 0.
                        changeBytesLength = index - 3;
                        changeBytes = new byte[index / 3];
                        for (j = 0; j < changeBytes.Length; j++)
                        {
                            changeBytes[j] = keyCode.GetNextChangeByte();
                        }
                    }

                    // Every start is a multiple of three, so j always ends at exactly 0. j / 3
                    // maps each visited position to its own code, which is why each branch above
                    // sizes changeBytes to match the number of visits exactly.
                    for (j = changeBytesLength; j >= 0; j -= 3)
                    {
                        tempByte = newBytes[j];
                        // ChangeCode still receives the full length n, so the partner can be any
                        // position, not only a multiple of three. A partner moved by an earlier
                        // swap in this loop can be moved again.
                        int changeIndex = ChangeCode(changeBytes[j / 3], j, index);
                        newBytes[j] = newBytes[changeIndex];
                        newBytes[changeIndex] = tempByte;
                    }
                }
                
            }

            // Chain value for High and Medium. Each output byte is stored here and added to the
            // next selector draw, so one changed byte alters how every following byte is handled.
            // It starts at 0 on each call, and Low never updates it.
            Byte lastByte = 0;
            // Bytes are processed from first to last. Formulas read neighbours at lower positions,
            // which already hold this loop's outputs rather than the swap pass's values, so the
            // direction cannot be reversed without changing results.
            for (int i = 0; i < newBytes.Length; i++)
            {
                Byte key;
                // The level is read again for every byte. A SecurityLevel value matching none of
                // the three cases leaves the byte as it came from the swap pass and draws nothing.
                switch (SecurityLevel)
                {
                    case SecurityLevel.High:
                        // The selector adds the previous output to a fresh key byte, and the Byte
                        // cast wraps the sum. A draw of 200 with lastByte 100 gives 44. This draw
                        // happens before any other for the byte, so it is always the first of the
                        // byte's draws.
                        key = (Byte)(keyCode.GetNextByte() + lastByte);
                        // Double reverse lookup: a byte equal to sBox[sBox[v]] comes back to v. It
                        // runs before the switch, so every formula below starts from the looked-up
                        // value rather than the raw byte.
                        newBytes[i] = reSBox[reSBox[newBytes[i]]];
                        // The selector passes through sBox twice before choosing a formula, so the
                        // choice depends on the key byte, the previous output and the shifted
                        // table together. If key is 9, sBox[9] is 40 and sBox[40] is 3, case 3
                        // runs.
                        switch (sBox[sBox[key]])
                        {
                            case 0:
                                // In each formula the sum is computed as an int, and the Byte cast
                                // keeps it modulo 256. cBox then subtracts c once, or twice when
                                // nested. Here, with byte 10, key draws 3 and 7, sBox[7] equal to
                                // 50 and the neighbour's sBox value 40, the sum is 10 + 3 + 66 +
                                // 40 + 50 = 169, and the output is 169 - c. Operands run left to
                                // right, so at i = 0 TryGetByte's extra draw falls between the two
                                // key draws.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() + 66 + sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 1:
                                // Nested cBox gives x - 2c. This formula uses the fixed entries
                                // sBox[253] and sBox[16], which change whenever the key shifts
                                // sBox. Example: byte 100, sBox[253] 30, the previous byte's sBox
                                // value 60, sBox[16] 20 and key 10 give 100 - 30 + 60 - 20 - 10 =
                                // 100. With c = 4 the output is 92.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[253] + sBox[TryGetByte(i, i - 1, newBytes)] - sBox[16] - keyCode.GetNextByte())]];
                                break;
                            case 2:
                                // The neighbour three back is used raw here, not through sBox.
                                // Example: byte 5, sBox[57] 9, neighbour 20 and key 1 give 5 - 9 -
                                // 20 - 1 = -25, which the cast turns into 231 before the single
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[57] - TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 3:
                                // Only one key draw, inside sBox, taken after the neighbour read.
                                // Example: byte 250, the neighbour's sBox value 10, sBox[216] 6
                                // and the key's sBox value 4 give 250 - 244 + 10 - 6 - 4 = 6. Two
                                // rotations then give 6 - 2c.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 244 + sBox[TryGetByte(i, i - 3, newBytes)] - sBox[216] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 4:
                                // The constants 117 and -139 net to -22, so this is the byte minus
                                // 22, minus the raw neighbour four back, minus a key byte. For i
                                // below 5 the neighbour is replaced by the previous output. At i =
                                // 0 an extra key draw replaces it, and that draw comes before the
                                // formula's own draw.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 117 - TryGetByte(i, i - 4, newBytes) - 139 - keyCode.GetNextByte())];
                                break;
                            case 5:
                                // Example: byte 200, the previous byte's sBox value 100 and the
                                // key's sBox value 50 give 200 + 19 + 100 - 50 = 269, cast to 13.
                                // With c = 1 the two rotations give 11.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 19 + sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 6:
                                // Two key draws, both through sBox, the first subtracted and the
                                // second added. Equal draws cancel, leaving byte + sBox[2] +
                                // neighbour, but both draws still advance keyCode.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + sBox[2] + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 7:
                                // -224 and -103 total -327, which modulo 256 is the same as
                                // subtracting 71. A byte of 0 with zero neighbour and key terms
                                // becomes 185 either way, before the double rotation.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 224 + sBox[TryGetByte(i, i - 2, newBytes)] - 103 - keyCode.GetNextByte())]];
                                break;
                            case 8:
                                // The neighbour two back is taken through sBox and subtracted.
                                // Example: byte 0, the neighbour's sBox value 109 and the key's
                                // sBox value 0 give 0 + 109 - 109 - 0 = 0. The double rotation
                                // with c = 3 then gives 250.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 109 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 9:
                                // +242 is the same as -14 modulo 256. Byte 14 with neighbour 0 and
                                // key lookup 0 sums to 256, which the cast turns into 0. The
                                // single rotation then gives 256 - c, so 250 for c = 6.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 242 - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa:
                                // Example: byte 10, the neighbour-four-back's sBox value 20 and
                                // key 5 give 10 - 219 + 20 - 5 = -194, cast to 62. With c = 5 the
                                // output is 57, which also becomes the next lastByte.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 219 + sBox[TryGetByte(i, i - 4, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0xb:
                                // Two sBox lookups subtracted, one fixed and one from the
                                // neighbour three back, and a key lookup added. Only one key draw,
                                // taken after the neighbour read.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[106] - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xc:
                                // Example: byte 50, sBox[72] 10, the neighbour's sBox value 20 and
                                // the key's sBox value 30 give 50 - 10 - 20 + 30 = 50. Two
                                // rotations with c = 25 give 0.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[72] - sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xd:
                                // Single rotation with every term subtracted. A byte equal to the
                                // sum of the three terms gives 0 before the rotation and 256 - c
                                // after it.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[53] - sBox[TryGetByte(i, i - 4, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0xe:
                                // Two key draws around the neighbour read: the first is taken
                                // through sBox and subtracted, the second is added raw. At i = 0
                                // three draws happen for this byte besides the selector, in the
                                // order key lookup, TryGetByte's substitute, then the raw key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + 42 + sBox[TryGetByte(i, i - 2, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xf:
                                // Fixed entry sBox[150], raw neighbour three back and a key
                                // lookup, all subtracted, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[150] - TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x10:
                                // Example: byte 187 with neighbour 0 and key 0 sums to 0. The
                                // double rotation with c = 128 subtracts 256, which wraps back to
                                // 0.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 187 + TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0x11:
                                // -131 is the same as +125 modulo 256. The neighbour two back
                                // enters through sBox and the key through sBox, so two lookups and
                                // one draw.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 131 + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x12:
                                // Two fixed entries, sBox[73] and sBox[204], plus the raw
                                // neighbour four back and one raw key byte, all before a single
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[73] - TryGetByte(i, i - 4, newBytes) + sBox[204] - keyCode.GetNextByte())];
                                break;
                            case 0x13:
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 230 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x14:
                                // Added fixed entry sBox[240] and added key lookup, subtracted
                                // neighbour lookup. Equal neighbour and key lookups cancel,
                                // leaving byte + sBox[240] - c.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[240] - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x15:
                                // Raw previous byte added, sBox[26] subtracted, and -201 is the
                                // same as +55 modulo 256. The key lookup is drawn last.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[26] + TryGetByte(i, i - 1, newBytes) - 201 - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x16:
                                // Two fixed entries on opposite signs, sBox[66] subtracted and
                                // sBox[41] added, so their difference acts as one key-dependent
                                // constant.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[66] - TryGetByte(i, i - 4, newBytes) + sBox[41] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x17:
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[5] + sBox[TryGetByte(i, i - 3, newBytes)] - sBox[159] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x18:
                                // -38 is the same as +218. The raw neighbour two back and a key
                                // lookup are added, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 38 + TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x19:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 239 + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x1a:
                                // -86 and -223 total -309, the same as -53 modulo 256. The raw key
                                // draw is added last.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 86 - sBox[TryGetByte(i, i - 3, newBytes)] - 223 + keyCode.GetNextByte())]];
                                break;
                            case 0x1b:
                                // Two raw key draws, both subtracted. Example: byte 160, keys 10
                                // and 20, neighbour 30 give 160 - 10 + 160 - 30 - 20 = 260, cast
                                // to 4, and the double rotation gives 4 - 2c.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 160 - TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0x1c:
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[6] - TryGetByte(i, i - 3, newBytes) - 118 + keyCode.GetNextByte())]];
                                break;
                            case 0x1d:
                                // Two key lookups around the neighbour lookup, every term
                                // subtracted, then two rotations. Three sBox reads but only two
                                // draws.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - 101 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x1e:
                                // -72 plus the added sBox[78] and key lookup, with the raw
                                // previous byte subtracted. The previous byte at i = 1 is
                                // newBytes[0].
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 72 - TryGetByte(i, i - 1, newBytes) + sBox[78] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x1f:
                                // sBox[53] added, neighbour and key lookups subtracted. sBox[53]
                                // also appears in cases 0xd and 0xd5, so one shifted table entry
                                // feeds several formulas.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[53] - sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x20:
                                // A raw draw is added and a second raw draw subtracted. If both
                                // return the same value, the formula reduces to byte + sBox[64] -
                                // neighbour, yet keyCode still advances by two.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() + sBox[64] - TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x21:
                                // First raw draw subtracted, second drawn through sBox and added.
                                // +197 is the same as -59.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 197 - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x22:
                                // -246 is the same as +10. The two key lookups have opposite signs
                                // around the raw neighbour three back.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - 246 - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x23:
                                // -116 is the same as +140. The raw key is added after a fixed
                                // entry and the neighbour lookup are subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[15] - sBox[TryGetByte(i, i - 2, newBytes)] - 116 + keyCode.GetNextByte())]];
                                break;
                            case 0x24:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[60] + sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x25:
                                // Two raw draws, both subtracted, with +135 and the raw neighbour
                                // three back added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 135 + TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0x26:
                                // -27 plus the raw neighbour four back plus a raw key. Byte 27
                                // with neighbour 0 and key 0 gives 0, and two rotations then give
                                // 256 - 2c for c up to 128.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 27 + TryGetByte(i, i - 4, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x27:
                                // +74 and the neighbour-four-back lookup added, raw key
                                // subtracted, single rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 74 + sBox[TryGetByte(i, i - 4, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0x28:
                                // Two fixed entries, sBox[13] and sBox[137], are subtracted. The
                                // raw previous byte and a key lookup are added before two
                                // rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[13] + TryGetByte(i, i - 1, newBytes) - sBox[137] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x29:
                                // Raw draw subtracted first, then a key lookup subtracted last,
                                // with the added fixed entry sBox[207] and the subtracted
                                // previous-byte lookup in between.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[207] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x2a:
                                // +88 with the fixed entry sBox[223] subtracted. The previous byte
                                // is used raw and subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[223] - TryGetByte(i, i - 1, newBytes) + 88 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x2b:
                                // Previous-byte lookup added, fixed entry sBox[42] and key lookup
                                // subtracted. sBox[42] reappears in case 0xa7.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[42] + sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x2c:
                                // Four subtractions: a raw draw, sBox[18], the raw neighbour four
                                // back and a second raw draw. Byte 0 with every term 1 wraps to
                                // 252 before the rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[18] - TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x2d:
                                // Two key lookups on opposite signs, +237 (the same as -19) and
                                // the raw neighbour three back added, then two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + 237 + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x2e:
                                // +253 is the same as -3. The fixed entry sBox[183] is added and
                                // the raw key subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 253 - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[183] - keyCode.GetNextByte())];
                                break;
                            case 0x2f:
                                // +69, the neighbour lookup added, fixed entry sBox[200] and key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 69 + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[200] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x30:
                                // Two key lookups on opposite signs; equal draws cancel, leaving
                                // byte - sBox[90] - the previous-byte lookup before two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - sBox[90] - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x31:
                                // First raw draw subtracted, second drawn through sBox and
                                // subtracted, with fixed entry sBox[11] and the neighbour lookup
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[11] + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x32:
                                // Everything added: +47, the previous-byte lookup and a key
                                // lookup, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 47 + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x33:
                                // Example: byte 10, previous byte 56 and key 0 give 10 + 46 - 56 -
                                // 0 = 0. The double rotation with c = 1 gives 254.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 46 - TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0x34:
                                // -69 + 224 nets to +155. The neighbour-four-back lookup and a key
                                // lookup are subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 69 - sBox[TryGetByte(i, i - 4, newBytes)] + 224 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x35:
                                // -205 is the same as +51. The fixed entry sBox[181] is added, and
                                // the raw neighbour four back and raw key are subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[181] - TryGetByte(i, i - 4, newBytes) - 205 - keyCode.GetNextByte())];
                                break;
                            case 0x36:
                                // +101 and the previous-byte lookup are added. The fixed entry
                                // sBox[163] and a key lookup are subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 101 + sBox[TryGetByte(i, i - 1, newBytes)] - sBox[163] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x37:
                                // Fixed entry sBox[48] subtracted, previous-byte lookup and raw
                                // key added, two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[48] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0x38:
                                // +119, neighbour-two-back lookup and key lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 119 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x39:
                                // -149 is the same as +107. sBox[221] is subtracted here and added
                                // in case 0x3b, so the same shifted entry acts with both signs
                                // across formulas.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 149 + sBox[TryGetByte(i, i - 1, newBytes)] - sBox[221] + keyCode.GetNextByte())];
                                break;
                            case 0x3a:
                                // Every term is added: a fixed entry, the neighbour lookup and a
                                // raw key, then two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[234] + sBox[TryGetByte(i, i - 2, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0x3b:
                                // Same shape as case 0x3a, except the neighbour two back is used
                                // raw rather than through sBox, and the fixed entry is sBox[221].
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[221] + TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x3c:
                                // +156, raw neighbour three back and a key lookup all added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 156 + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x3d:
                                // -166 is the same as +90. The previous-byte lookup is subtracted
                                // and a raw key added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 166 - sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0x3e:
                                // Every term subtracted, then two rotations: fixed entry
                                // sBox[139], previous-byte lookup and raw key.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[139] - sBox[TryGetByte(i, i - 1, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 0x3f:
                                // Four subtractions including the raw neighbour four back. At i
                                // below 5 that neighbour is the previous output byte.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[140] - TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x40:
                                // -121 is the same as +135. The previous-byte lookup is subtracted
                                // and a key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 121 - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x41:
                                // -14, neighbour-two-back lookup subtracted, key lookup added,
                                // single rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 14 - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x42:
                                // A raw draw subtracted, fixed entry sBox[237] subtracted,
                                // previous-byte lookup added, and a key lookup added last.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[237] + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x43:
                                // Fixed entry sBox[18] and the raw previous byte subtracted, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[18] - TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0x44:
                                // Raw draw subtracted, +71, raw neighbour two back subtracted, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 71 - TryGetByte(i, i - 2, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x45:
                                // +213 is the same as -43. The fixed entry sBox[171] is added and
                                // the raw neighbour three back subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[171] - TryGetByte(i, i - 3, newBytes) + 213 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x46:
                                // +163, neighbour lookup subtracted, key lookup added, two
                                // rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 163 - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x47:
                                // Fixed entry sBox[81] subtracted, raw previous byte added, raw
                                // key subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[81] + TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x48:
                                // +124, raw neighbour three back and a key lookup added, two
                                // rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 124 + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x49:
                                // Every term is added: two key lookups, fixed entry sBox[169] and
                                // the raw previous byte. Because all terms are added, raising any
                                // single one raises the sum by the same amount before the wrap.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + sBox[169] + TryGetByte(i, i - 1, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x4a:
                                // Raw draw subtracted, -6, neighbour lookup added, key lookup
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - 6 + sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x4b:
                                // Key lookup first and raw draw last, +208 (the same as -48),
                                // neighbour-three-back lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + 208 + sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0x4c:
                                // -223 is the same as +33. The fixed entry sBox[112] and two
                                // lookups are subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[112] - sBox[TryGetByte(i, i - 2, newBytes)] - 223 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x4d:
                                // Fixed entries sBox[113] added and sBox[232] subtracted, raw
                                // neighbour four back subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[113] - TryGetByte(i, i - 4, newBytes) - sBox[232] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x4e:
                                // -188 is the same as +68. The fixed entry sBox[64] is subtracted
                                // and the raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 188 + sBox[TryGetByte(i, i - 3, newBytes)] - sBox[64] + keyCode.GetNextByte())];
                                break;
                            case 0x4f:
                                // Fixed entry sBox[180] and the previous-byte lookup subtracted,
                                // key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[180] - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 80:
                                // Case labels switch between hex and decimal; 80 here is 0x50,
                                // right after 0x4f, so the sequence of selector values continues
                                // without a gap.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 134 + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 81:
                                // Raw draw subtracted, +49, raw neighbour four back subtracted,
                                // key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 49 - TryGetByte(i, i - 4, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 82:
                                // -242 is the same as +14. The raw neighbour three back and raw
                                // key are added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 242 + TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 83:
                                // +6, raw neighbour four back and a key lookup added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 6 + TryGetByte(i, i - 4, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 84:
                                // Raw draw subtracted, fixed entry sBox[5] subtracted, neighbour
                                // lookup added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[5] + sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 85:
                                // +204 is the same as -52. The fixed entry sBox[76] and neighbour
                                // lookup are added, the key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[76] + sBox[TryGetByte(i, i - 2, newBytes)] + 204 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 86:
                                // Key lookup first and raw draw last, both added; fixed entry
                                // sBox[30] subtracted, neighbour lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - sBox[30] + sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 87:
                                // sBox[221] subtracted; neighbour-four-back and key lookups added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[221] + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 88:
                                // -83, raw previous byte and raw key subtracted. Byte 83 with
                                // zeros gives 0, and two rotations then give 256 - 2c.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 83 - TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 89:
                                // Fixed entry sBox[192] and the neighbour and raw key terms
                                // subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[192] - sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 90:
                                // +88 and fixed entry sBox[190] added, neighbour lookup and key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 88 - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[190] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 91:
                                // Raw draw subtracted, fixed entry sBox[126] subtracted, raw
                                // previous byte subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[126] - TryGetByte(i, i - 1, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 92:
                                // Fixed entries sBox[82] and sBox[139] subtracted, raw neighbour
                                // three back added, key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[82] + TryGetByte(i, i - 3, newBytes) - sBox[139] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 93:
                                // Fixed entry sBox[158] subtracted, previous-byte lookup and key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[158] + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 94:
                                // -175 is the same as +81. A key lookup first and a raw draw last
                                // are both added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - 175 + TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 95:
                                // +244 is the same as -12. The neighbour lookup is added and the
                                // key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 244 + sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 96:
                                // A raw draw is added and a second raw draw subtracted, so equal
                                // draws cancel, leaving byte + 183 + the raw neighbour four back.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() + 183 + TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 97:
                                // +43, raw neighbour three back subtracted, raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 43 - TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 98:
                                // 186 + 181 = 367, which modulo 256 is 111. The neighbour lookup
                                // and raw key are also added before two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 186 + sBox[TryGetByte(i, i - 3, newBytes)] + 181 + keyCode.GetNextByte())]];
                                break;
                            case 99:
                                // Raw draw subtracted first, key lookup added last, with fixed
                                // entry sBox[196] added and the raw previous byte subtracted in
                                // between.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[196] - TryGetByte(i, i - 1, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 100:
                                // Fixed entry sBox[128], previous-byte lookup and raw key all
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[128] - sBox[TryGetByte(i, i - 1, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 101:
                                // A key lookup and a raw draw are both subtracted. -163 is the
                                // same as +93.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - 163 + sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 102:
                                // -130 is the same as +126. The raw neighbour two back is added
                                // and the key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 130 + TryGetByte(i, i - 2, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 103:
                                // A raw draw is added and a second raw draw subtracted, around
                                // -184 and the raw neighbour three back; two draws are taken
                                // whatever the values.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() - 184 - TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 104:
                                // Fixed entry sBox[249] added, neighbour lookup subtracted, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[249] - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 105:
                                // Fixed entries sBox[67] and sBox[35] subtracted, raw neighbour
                                // two back added, key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[67] + TryGetByte(i, i - 2, newBytes) - sBox[35] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 106:
                                // +63, raw neighbour three back subtracted, raw key added, two
                                // rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 63 - TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 107:
                                // A raw draw is added and a key lookup added, -204 (the same as
                                // +52), and the raw neighbour three back subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() - 204 - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 108:
                                // Fixed entries sBox[210] added and sBox[148] subtracted, raw
                                // neighbour two back added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[210] + TryGetByte(i, i - 2, newBytes) - sBox[148] - keyCode.GetNextByte())]];
                                break;
                            case 109:
                                // -252 is the same as +4. The neighbour lookup and key lookup are
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 252 - sBox[TryGetByte(i, i - 3, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 110:
                                // A key lookup and a raw draw are both subtracted, +116, and the
                                // neighbour lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + 116 - sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 111:
                                // A key lookup is added and a raw draw subtracted, -105, and the
                                // neighbour lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - 105 + sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 112:
                                // +65, the previous-byte lookup subtracted, fixed entry sBox[247]
                                // added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 65 - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[247] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 113:
                                // -83 is the same as +173. The neighbour lookup is subtracted and
                                // the key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 83 - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 114:
                                // Three lookups all added: fixed entry sBox[182], previous byte
                                // and key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[182] + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 115:
                                // -241 is the same as +15. The raw neighbour two back and raw key
                                // are subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 241 - TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 116:
                                // Fixed entries sBox[164] and sBox[167] added, neighbour lookup
                                // subtracted, raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[164] - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[167] - keyCode.GetNextByte())]];
                                break;
                            case 117:
                                // Two key lookups on opposite signs; equal draws leave byte -
                                // sBox[47] + the raw neighbour four back.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - sBox[47] + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 118:
                                // Fixed entries sBox[66] subtracted and sBox[152] added, raw
                                // neighbour three back subtracted, raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[66] - TryGetByte(i, i - 3, newBytes) + sBox[152] + keyCode.GetNextByte())];
                                break;
                            case 119:
                                // Four subtractions, three of them sBox lookups: fixed entries
                                // sBox[130] and sBox[111], the neighbour three back and the key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[130] - sBox[TryGetByte(i, i - 3, newBytes)] - sBox[111] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 120:
                                // -123, the neighbour lookup and key lookup added, two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 123 + sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 121:
                                // -247 is the same as +9. The raw previous byte and raw key are
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 247 + TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 122:
                                // Raw draw subtracted, -209 (the same as +47), raw neighbour three
                                // back added, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - 209 + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 123:
                                // A raw draw is added and a second subtracted, around the
                                // subtracted fixed entry sBox[12] and the added neighbour lookup.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() - sBox[12] + sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 124:
                                // +228 is the same as -28. The raw neighbour two back and a key
                                // lookup are added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 228 + TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 125:
                                // +84, neighbour lookup subtracted, fixed entry sBox[155] added,
                                // key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 84 - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[155] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 126:
                                // A key lookup is added and a raw draw subtracted, -106, and the
                                // neighbour lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - 106 + sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 127:
                                // +142, previous-byte lookup added, raw key added, two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 142 + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0x80:
                                // -168 + 21 = -147, the same as +109 modulo 256. The hex labels
                                // resume here at 0x80 after the decimal run from 80 to 127.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 168 - sBox[TryGetByte(i, i - 1, newBytes)] + 21 + keyCode.GetNextByte())]];
                                break;
                            case 0x81:
                                // Raw draw subtracted, +154, raw neighbour three back subtracted,
                                // key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 154 - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 130:
                                // 130 is 0x82, so this label continues the hex sequence. -253 is
                                // the same as +3.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 253 - sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x83:
                                // Fixed entry sBox[118] and neighbour lookup added, key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[118] + sBox[TryGetByte(i, i - 3, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x84:
                                // +44, previous-byte lookup subtracted, key lookup added, two
                                // rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 44 - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x85:
                                // Raw draws on opposite signs cancel when equal, leaving byte +
                                // sBox[47] + the raw neighbour two back.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[47] + TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x86:
                                // -41, neighbour lookup added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 41 + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x87:
                                // Fixed entry sBox[119] added, raw neighbour two back and raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[119] - TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0x88:
                                // +185 is the same as -71. The fixed entry sBox[214] is added and
                                // the neighbour lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[214] - sBox[TryGetByte(i, i - 2, newBytes)] + 185 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x89:
                                // Raw draw subtracted, +245, raw neighbour three back subtracted,
                                // key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 245 - TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x8a:
                                // Fixed entry sBox[84] and the neighbour lookup added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[84] + sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0x8b:
                                // +41, neighbour lookup subtracted, raw key added, two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 41 - sBox[TryGetByte(i, i - 2, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0x8c:
                                // Fixed entry sBox[1] and neighbour lookup added, key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[1] + sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x8d:
                                // Fixed entry sBox[2] added, neighbour lookup subtracted, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[2] - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x8e:
                                // Three lookups added: fixed entry sBox[160], the neighbour two
                                // back and the key.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[160] + sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x8f:
                                // Fixed entry sBox[169] subtracted, raw previous byte added, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[169] + TryGetByte(i, i - 1, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x90:
                                // +115, neighbour lookup subtracted, fixed entry sBox[93] added,
                                // key lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 115 - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[93] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x91:
                                // +149, raw neighbour subtracted, fixed entry sBox[70] added, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 149 - TryGetByte(i, i - 2, newBytes) + sBox[70] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x92:
                                // Two key lookups on opposite signs, with fixed entry sBox[151]
                                // and the neighbour lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + sBox[151] + sBox[TryGetByte(i, i - 3, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x93:
                                // Two key lookups on opposite signs, with fixed entry sBox[59]
                                // added and the raw neighbour subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + sBox[59] - TryGetByte(i, i - 2, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x94:
                                // Fixed entry sBox[73], previous-byte lookup and raw key all
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[73] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0x95:
                                // Fixed entry sBox[236] added, raw previous byte subtracted, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[236] - TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0x96:
                                // -141 is the same as +115. The raw neighbour three back and a key
                                // lookup are subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 141 - TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x97:
                                // Fixed entry sBox[85], raw neighbour two back and raw key added,
                                // two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[85] + TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x98:
                                // +63, raw neighbour added, fixed entry sBox[89] subtracted, raw
                                // key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 63 + TryGetByte(i, i - 2, newBytes) - sBox[89] - keyCode.GetNextByte())]];
                                break;
                            case 0x99:
                                // A key lookup is subtracted and a raw draw added, with fixed
                                // entry sBox[253] and the neighbour lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + sBox[253] + sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0x9a:
                                // Fixed entry sBox[69] and raw neighbour subtracted, raw key
                                // added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[69] - TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x9b:
                                // -91, neighbour lookup and key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 91 + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x9c:
                                // +145, previous-byte lookup, fixed entry sBox[184] and key lookup
                                // all added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 145 + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[184] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x9d:
                                // Fixed entry sBox[137] and raw neighbour subtracted, raw key
                                // added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[137] - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0x9e:
                                // Fixed entry sBox[11] added, previous-byte lookup and key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[11] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0x9f:
                                // Fixed entry sBox[67] added, raw previous byte subtracted, +84,
                                // raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[67] - TryGetByte(i, i - 1, newBytes) + 84 + keyCode.GetNextByte())];
                                break;
                            case 0xa0:
                                // Three lookups added: fixed entry sBox[159], the neighbour three
                                // back and the key.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[159] + sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xa1:
                                // +153, raw neighbour added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 153 + TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa2:
                                // +191, raw neighbour four back added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 191 + TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xa3:
                                // Raw draws on opposite signs around +96 and the subtracted raw
                                // neighbour two back.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + 96 - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0xa4:
                                // Fixed entry sBox[84], raw previous byte and raw key all
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[84] - TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xa5:
                                // Fixed entries sBox[247] added and sBox[85] subtracted, neighbour
                                // lookup subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[247] - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[85] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa6:
                                // -161 is the same as +95. The raw neighbour and raw key are
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 161 + TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0xa7:
                                // Fixed entry sBox[42], previous-byte lookup and raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[42] - sBox[TryGetByte(i, i - 1, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 0xa8:
                                // Fixed entry sBox[91], raw neighbour and +163 added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[91] + TryGetByte(i, i - 3, newBytes) + 163 - keyCode.GetNextByte())]];
                                break;
                            case 0xa9:
                                // Raw draws on opposite signs cancel when equal, leaving byte + 53
                                // + the raw neighbour three back before two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() + 53 + TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xaa:
                                // +254 is the same as -2. The raw neighbour is added, fixed entry
                                // sBox[55] and raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 254 + TryGetByte(i, i - 4, newBytes) - sBox[55] - keyCode.GetNextByte())]];
                                break;
                            case 0xab:
                                // Fixed entry sBox[146] and raw neighbour added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[146] + TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xac:
                                // Fixed entries sBox[116] added and sBox[86] subtracted, raw
                                // previous byte subtracted, raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[116] - TryGetByte(i, i - 1, newBytes) - sBox[86] + keyCode.GetNextByte())];
                                break;
                            case 0xad:
                                // +149, raw previous byte, fixed entry sBox[187] and key lookup
                                // all added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 149 + TryGetByte(i, i - 1, newBytes) + sBox[187] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xae:
                                // +216, raw neighbour four back and key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 216 - TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xaf:
                                // -165, raw neighbour added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 165 + TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xb0:
                                // Raw draws on opposite signs around the added fixed entry
                                // sBox[184] and the subtracted neighbour lookup.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[184] - sBox[TryGetByte(i, i - 2, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xb1:
                                // Fixed entry sBox[95] added, neighbour lookup subtracted, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[95] - sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xb2:
                                // Fixed entry sBox[173] added, neighbour lookup subtracted, -95,
                                // key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[173] - sBox[TryGetByte(i, i - 3, newBytes)] - 95 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xb3:
                                // +74, previous-byte lookup and key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 74 + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 180:
                                // 180 is 0xB4. Two raw draws are added around -215 and the raw
                                // neighbour four back.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() - 215 + TryGetByte(i, i - 4, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0xb5:
                                // -89, neighbour lookup subtracted, fixed entry sBox[173] added,
                                // raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 89 - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[173] + keyCode.GetNextByte())];
                                break;
                            case 0xb6:
                                // Fixed entries sBox[6] and sBox[164] subtracted, raw neighbour
                                // added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[6] + TryGetByte(i, i - 3, newBytes) - sBox[164] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xb7:
                                // Two key lookups on opposite signs, fixed entry sBox[184]
                                // subtracted, raw neighbour added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - sBox[184] + TryGetByte(i, i - 4, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xb8:
                                // -126, neighbour lookup and key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 126 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xb9:
                                // Fixed entry sBox[244] subtracted, raw neighbour subtracted,
                                // +149, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[244] - TryGetByte(i, i - 4, newBytes) + 149 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xba:
                                // -55, previous-byte lookup subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 55 - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xbb:
                                // Fixed entry sBox[208] and neighbour lookup subtracted, raw key
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[208] - sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xbc:
                                // Fixed entry sBox[109] and previous-byte lookup added, -164, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[109] + sBox[TryGetByte(i, i - 1, newBytes)] - 164 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xbd:
                                // -66, previous-byte lookup subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 66 - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xbe:
                                // +224 is the same as -32. The neighbour lookup and key lookup are
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 224 + sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xbf:
                                // +84, neighbour lookup and raw key subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 84 - sBox[TryGetByte(i, i - 4, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0xc0:
                                // Fixed entry sBox[83] subtracted, neighbour lookup added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[83] + sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())]];
                                break;
                            case 0xc1:
                                // Two raw draws both subtracted, with fixed entry sBox[74]
                                // subtracted and the raw previous byte added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[74] + TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xc2:
                                // Fixed entry sBox[233] added, raw neighbour subtracted, -86, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[233] - TryGetByte(i, i - 4, newBytes) - 86 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xc3:
                                // Fixed entry sBox[187] subtracted, neighbour lookup added, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[187] + sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xc4:
                                // Fixed entries sBox[231] added and sBox[80] subtracted, raw
                                // neighbour added, raw key added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[231] + TryGetByte(i, i - 3, newBytes) - sBox[80] + keyCode.GetNextByte())]];
                                break;
                            case 0xc5:
                                // Key lookup subtracted, -42, raw neighbour subtracted, raw key
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] - 42 - TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0xc6:
                                // -80, previous-byte lookup and key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 80 + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 199:
                                // 199 is 0xC7. Fixed entry sBox[140] added, previous-byte lookup
                                // subtracted, raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[140] - sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 200:
                                // 200 is 0xC8. -15, raw neighbour added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 15 + TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0xc9:
                                // -106 + 172 nets to +66. The previous-byte lookup and key lookup
                                // are added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 106 + sBox[TryGetByte(i, i - 1, newBytes)] + 172 + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xca:
                                // Fixed entry sBox[223] added, raw previous byte and key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[223] - TryGetByte(i, i - 1, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xcb:
                                // -234 is the same as +22. The raw previous byte and raw key are
                                // added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 234 + TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0xcc:
                                // -177, neighbour lookup subtracted, fixed entry sBox[142] added,
                                // key lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 177 - sBox[TryGetByte(i, i - 4, newBytes)] + sBox[142] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xcd:
                                // Two key lookups on opposite signs, +127 and the raw neighbour
                                // four back added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + 127 + TryGetByte(i, i - 4, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xce:
                                // Fixed entry sBox[63] added, raw neighbour subtracted, key lookup
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[63] - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xcf:
                                // Three lookups all subtracted: fixed entry sBox[64], the
                                // neighbour four back and the key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[64] - sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xd0:
                                // +37, raw neighbour subtracted, fixed entry sBox[207] added, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 37 - TryGetByte(i, i - 4, newBytes) + sBox[207] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xd1:
                                // Fixed entry sBox[112] added, raw neighbour subtracted, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[112] - TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 210:
                                // 210 is 0xD2. Fixed entry sBox[211] and raw neighbour subtracted,
                                // raw key added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[211] - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0xd3:
                                // -77, raw neighbour, fixed entry sBox[168] and key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 77 + TryGetByte(i, i - 3, newBytes) + sBox[168] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xd4:
                                // 164 + 76 = 240, the same as -16. The neighbour lookup is
                                // subtracted and the raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 164 - sBox[TryGetByte(i, i - 3, newBytes)] + 76 + keyCode.GetNextByte())];
                                break;
                            case 0xd5:
                                // Fixed entry sBox[53] subtracted, raw previous byte added, raw
                                // key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[53] + TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xd6:
                                // Two key lookups on opposite signs, fixed entry sBox[174]
                                // subtracted, raw neighbour added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - sBox[174] + TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xd7:
                                // +6, raw neighbour subtracted, fixed entry sBox[189] added, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 6 - TryGetByte(i, i - 4, newBytes) + sBox[189] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xd8:
                                // A key lookup and a raw draw both added, with fixed entry
                                // sBox[112] added and the neighbour lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + sBox[112] - sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())]];
                                break;
                            case 0xd9:
                                // Fixed entry sBox[134] subtracted, neighbour lookup and key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[134] + sBox[TryGetByte(i, i - 2, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xda:
                                // Two key lookups on opposite signs, +157, neighbour lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + 157 - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xdb:
                                // 84 + 66 = 150. The raw neighbour four back and raw key are added
                                // before two rotations.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 84 + TryGetByte(i, i - 4, newBytes) + 66 + keyCode.GetNextByte())]];
                                break;
                            case 220:
                                // 220 is 0xDC. +242 is the same as -14; the neighbour lookup and
                                // key lookup are subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 242 - sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xdd:
                                // Fixed entry sBox[34] and raw previous byte added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + sBox[34] + TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xde:
                                // Fixed entry sBox[66] subtracted, raw neighbour added, -241, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[66] + TryGetByte(i, i - 3, newBytes) - 241 - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xdf:
                                // A key lookup is subtracted and a raw draw added, with fixed
                                // entry sBox[169] and the raw neighbour added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + sBox[169] + TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0xe0:
                                // +44, raw neighbour subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 44 - TryGetByte(i, i - 4, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xe1:
                                // -149, neighbour lookup, fixed entry sBox[19] and key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 149 - sBox[TryGetByte(i, i - 2, newBytes)] - sBox[19] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xe2:
                                // Fixed entry sBox[2] subtracted, previous-byte lookup added, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[2] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xe3:
                                // -126 and -127 total -253, the same as +3 modulo 256. The
                                // previous-byte lookup and key lookup are added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 126 + sBox[TryGetByte(i, i - 1, newBytes)] - 127 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xe4:
                                // +67, neighbour lookup and fixed entry sBox[196] added, raw key
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 67 + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[196] - keyCode.GetNextByte())]];
                                break;
                            case 0xe5:
                                // A key lookup is added and a raw draw subtracted, with fixed
                                // entry sBox[152] and the neighbour lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] - sBox[152] - sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 230:
                                // 230 is 0xE6. +228, neighbour lookup subtracted, fixed entry
                                // sBox[11] added, raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 228 - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[11] + keyCode.GetNextByte())];
                                break;
                            case 0xe7:
                                // +5, previous-byte lookup and key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 5 + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xe8:
                                // Raw draw subtracted, fixed entry sBox[97] and neighbour lookup
                                // added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() + sBox[97] + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xe9:
                                // Three lookups added: fixed entry sBox[206], the neighbour four
                                // back and the key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[206] + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xea:
                                // -27, raw neighbour added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 27 + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xeb:
                                // A key lookup is subtracted and a raw draw added, with fixed
                                // entry sBox[113] added and the previous-byte lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()] + sBox[113] - sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xec:
                                // -107 - 55 = -162, the same as +94. The raw neighbour and a key
                                // lookup are added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 107 + TryGetByte(i, i - 2, newBytes) - 55 + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xed:
                                // +90, raw neighbour added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 90 + TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())]];
                                break;
                            case 0xee:
                                // Three lookups added: fixed entry sBox[127], the neighbour four
                                // back and the key.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[127] + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xef:
                                // -202 - 212 = -414, which modulo 256 is +98. The previous-byte
                                // lookup is subtracted and the raw key added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 202 - sBox[TryGetByte(i, i - 1, newBytes)] - 212 + keyCode.GetNextByte())]];
                                break;
                            case 240:
                                // 240 is 0xF0. Raw draw subtracted, fixed entry sBox[67]
                                // subtracted, neighbour lookup added, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - sBox[67] + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xf1:
                                // Fixed entry sBox[179] and raw neighbour subtracted, raw key
                                // added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[179] - TryGetByte(i, i - 4, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0xf2:
                                // Fixed entry sBox[40] added, previous-byte lookup and key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[40] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xf3:
                                // A key lookup and a raw draw are both added, with fixed entry
                                // sBox[251] added and the raw neighbour subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()] + sBox[251] - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0xf4:
                                // +104, raw neighbour added, key lookup subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + 104 + TryGetByte(i, i - 2, newBytes) - sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xf5:
                                // Fixed entry sBox[142] added, raw neighbour and key lookup
                                // subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[142] - TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xf6:
                                // Raw draw subtracted, -166, neighbour lookup subtracted, key
                                // lookup subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte() - 166 - sBox[TryGetByte(i, i - 3, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xf7:
                                // Fixed entry sBox[211] subtracted, neighbour lookup added, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[211] + sBox[TryGetByte(i, i - 2, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xf8:
                                // Fixed entry sBox[153] added, neighbour lookup subtracted, raw
                                // key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[153] - sBox[TryGetByte(i, i - 3, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xf9:
                                // +32, raw neighbour added, raw key subtracted.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 32 + TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 250:
                                // 250 is 0xFA. Fixed entries sBox[59] added and sBox[151]
                                // subtracted, neighbour lookup subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[59] - sBox[TryGetByte(i, i - 4, newBytes)] - sBox[151] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xfb:
                                // -155, raw neighbour subtracted, key lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - 155 - TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xfc:
                                // Fixed entry sBox[49] subtracted, raw neighbour and key lookup
                                // added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[49] + TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xfd:
                                // Two raw draws both added, fixed entry sBox[83] and raw neighbour
                                // subtracted.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] + keyCode.GetNextByte() - sBox[83] - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())]];
                                break;
                            case 0xfe:
                                // Fixed entry sBox[211] and raw previous byte subtracted, key
                                // lookup added.
                                newBytes[i] = lastByte = cBox[cBox[(Byte)(newBytes[i] - sBox[211] - TryGetByte(i, i - 1, newBytes) + sBox[keyCode.GetNextByte()])]];
                                break;
                            case 0xff:
                                // -215 - 10 = -225, which modulo 256 is +31. The previous-byte
                                // lookup is subtracted and the raw key added.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 215 - sBox[TryGetByte(i, i - 1, newBytes)] - 10 + keyCode.GetNextByte())];
                                break;
                        }

                        // C# does not allow falling through into the Medium case, so this break is
                        // required to end the High branch.
                        break;

                    case SecurityLevel.Medium:
                        // Same chained selector as High, but the sum is used directly as the case
                        // label, not passed through sBox twice. A key byte of 250 with lastByte 10
                        // gives 260, cast to 4, so case 0x04 runs.
                        key = (Byte)(keyCode.GetNextByte() + lastByte);
                        // Same double reverse lookup as High, applied before the formula.
                        newBytes[i] = reSBox[reSBox[newBytes[i]]];
                        // Medium formulas draw at most one further key byte. Some skip cBox
                        // entirely and store the wrapped sum as it is.
                        switch (key)
                        {
                            case 0x00:
                                // The neighbour-three-back lookup is subtracted, then one
                                // rotation. No key byte is drawn here, except at i = 0, where
                                // TryGetByte draws one in place of the missing neighbour.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0x01:
                                // Same as case 0x00 but reaching four back. For i from 1 to 4 the
                                // index is 0 or less, so the previous output is used.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x02:
                                // No rotation: the wrapped sum is the output. Example: byte 10,
                                // sBox[172] 250 and neighbour 4 give 10 + 250 - 4 = 256, cast to
                                // 0.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[172] - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x03:
                                // One raw key draw, taken after the neighbour read, with no
                                // rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 3, newBytes) + keyCode.GetNextByte());
                                break;
                            case 0x04:
                                // Fixed entry sBox[52] and the neighbour lookup are added before
                                // one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[52] + sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0x05:
                                // Depends only on the byte and c, giving byte + 8 - c. With c = 8
                                // this formula leaves the byte unchanged, yet lastByte still
                                // records it for the next selector.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 8)];
                                break;
                            case 0x06:
                                // Fixed entry sBox[65] and the previous-byte lookup are added, no
                                // rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[65] + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0x07:
                                // -144 is the same as +112. Byte 144 becomes 0 before the rotation
                                // and 256 - c after it.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 144)];
                                break;
                            case 0x08:
                                // Fixed entry sBox[246] and the neighbour-four-back lookup added,
                                // no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[246] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x09:
                                // Constant-only formula: fixed entry sBox[241] subtracted, then
                                // one rotation. Case 0x55 is identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[241])];
                                break;
                            case 0x0a:
                                // +126 and the neighbour lookup added, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 126 + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x0b:
                                // Fixed entry sBox[12] and the raw neighbour four back added, no
                                // rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[12] + TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x0c:
                                // -60 is the same as +196. The neighbour lookup is subtracted, no
                                // rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 60 - sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x0d:
                                // Fixed entry sBox[54] added, raw neighbour subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[54] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x0e:
                                // -185 is the same as +71. The raw neighbour is subtracted before
                                // the rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 185 - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x0f:
                                // +219 is the same as -37. Constant only, with no rotation and no
                                // draws beyond the selector.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 219);
                                break;
                            case 0x10:
                                // Previous-byte lookup and one raw draw added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte());
                                break;
                            case 0x11:
                                // +220 and the raw neighbour four back added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 220 + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x12:
                                // Fixed entry sBox[231] added, no rotation and no further draw.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[231]);
                                break;
                            case 0x13:
                                // +80 only. Byte 176 wraps to 0.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 80);
                                break;
                            case 0x14:
                                // Neighbour-two-back lookup subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x15:
                                // Same formula as case 0x01; different selector values can share a
                                // formula.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x16:
                                // Identical to cases 0x1c, 0x87, 0xc3 and 0xed: the byte plus the
                                // raw neighbour three back, with no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0x17:
                                // -210 is the same as +46, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 210)];
                                break;
                            case 0x18:
                                // Raw previous byte added, then one rotation. At i = 0 the
                                // previous byte is replaced by a key draw.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0x19:
                                // +205 is the same as -51. The raw neighbour four back is
                                // subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 205 - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x1a:
                                // -89 with the neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 89 + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x1b:
                                // +93 with the neighbour lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 93 - sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x1c:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0x1d:
                                // +165 only, the same as -91.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 165);
                                break;
                            case 0x1e:
                                // Raw neighbour two back added, then a key lookup added. The key
                                // draw comes after the neighbour read, so at i = 0 TryGetByte
                                // draws first.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x1f:
                                // Raw neighbour three back added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0x20:
                                // Raw neighbour four back added, no rotation. Cases 0x36 and 0xeb
                                // are identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x21:
                                // Raw neighbour and raw key both subtracted before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x22:
                                // Raw previous byte subtracted before one rotation. Cases 0x3e and
                                // 0xc9 match it.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0x23:
                                // Previous-byte lookup and key lookup added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x24:
                                // Raw previous byte and raw key added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte());
                                break;
                            case 0x25:
                                // Neighbour-four-back lookup subtracted, no rotation. Cases 0x28,
                                // 0x6b and 0x70 are identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x26:
                                // -237 is the same as +19, with the previous-byte lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 237 + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0x27:
                                // -24 only. Byte 24 becomes 0.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 24);
                                break;
                            case 0x28:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x29:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 103 - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 42:
                                // 42 is 0x2a. The neighbour lookup and key lookup are added, no
                                // rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x2b:
                                // Neighbour lookup and raw key added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte());
                                break;
                            case 0x2c:
                                // Raw previous byte added, raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x2d:
                                // Neighbour-four-back lookup added before one rotation. Cases
                                // 0x35, 0x69, 0x86 and 0x94 are identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x2e:
                                // +169, raw neighbour three back subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 169 - TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0x2f:
                                // -24 and the raw neighbour four back subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 24 - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x30:
                                // Fixed entry sBox[48] subtracted, neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[48] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x31:
                                // -32 with the previous-byte lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 32 + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 50:
                                // 50 is 0x32. +124 with the raw neighbour four back subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 124 - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x33:
                                // +25, raw previous byte subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 25 - TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0x34:
                                // Fixed entry sBox[38] subtracted, neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[38] + sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x35:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x36:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x37:
                                // Fixed entry sBox[33] subtracted, no rotation. Case 0xf1 is
                                // identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[33]);
                                break;
                            case 0x38:
                                // -170 is the same as +86, with the neighbour lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 170 - sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x39:
                                // +51, raw previous byte subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 51 - TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0x3a:
                                // -180 is the same as +76, with the neighbour-three-back lookup
                                // subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 180 - sBox[TryGetByte(i, i - 3, newBytes)]);
                                break;
                            case 0x3b:
                                // Fixed entry sBox[248] added, previous-byte lookup subtracted,
                                // one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[248] - sBox[TryGetByte(i, i - 1, newBytes)])];
                                break;
                            case 0x3c:
                                // Fixed entry sBox[34] subtracted, raw neighbour added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[34] + TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x3d:
                                // Raw neighbour four back added, one rotation. Cases 0x7f and 230
                                // are identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x3e:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0x3f:
                                // Fixed entry sBox[233] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[233])];
                                break;
                            case 0x40:
                                // Fixed entry sBox[7] and raw neighbour four back subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[7] - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x41:
                                // +44 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 44);
                                break;
                            case 0x42:
                                // Fixed entry sBox[136] added, raw neighbour two back subtracted,
                                // one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[136] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x43:
                                // Fixed entry sBox[65] subtracted before one rotation. Case 0x98
                                // is identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[65])];
                                break;
                            case 0x44:
                                // -209 is the same as +47. The raw neighbour is subtracted before
                                // one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 209 - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x45:
                                // Raw neighbour and key lookup subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 70:
                                // 70 is 0x46. The neighbour lookup is added and the key lookup
                                // subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x47:
                                // Neighbour lookup and key lookup added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x48:
                                // -16, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 16)];
                                break;
                            case 0x49:
                                // +41, raw neighbour four back subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 41 - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x4a:
                                // Raw previous byte and raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x4b:
                                // Neighbour-two-back lookup added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0x4c:
                                // -124 is the same as +132, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 124)];
                                break;
                            case 0x4d:
                                // Previous-byte lookup and raw key added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte());
                                break;
                            case 0x4e:
                                // Fixed entry sBox[229] subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[229])];
                                break;
                            case 0x4f:
                                // Fixed entry sBox[219] and raw neighbour subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[219] - TryGetByte(i, i - 2, newBytes));
                                break;
                            case 80:
                                // 80 is 0x50. Raw neighbour subtracted, raw key added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes) + keyCode.GetNextByte())];
                                break;
                            case 0x51:
                                // Raw neighbour and raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x52:
                                // Fixed entry sBox[139] added, neighbour lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[139] - sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0x53:
                                // Raw neighbour added, raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0x54:
                                // +168, raw neighbour subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 168 - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x55:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[241])];
                                break;
                            case 0x56:
                                // +145, raw previous byte subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 145 - TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0x57:
                                // Raw previous byte subtracted, no rotation. Cases 0x63 and 0xf8
                                // are identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0x58:
                                // -82, then one rotation; byte 82 becomes 0 and then 256 - c.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 82)];
                                break;
                            case 0x59:
                                // Raw neighbour added, key lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 90:
                                // 90 is 0x5a. Fixed entry sBox[201] added, raw neighbour
                                // subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[201] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x5b:
                                // Raw neighbour four back subtracted, one rotation. Cases 0xcb and
                                // 0xf4 are identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x5c:
                                // -221 is the same as +35, with the raw neighbour subtracted
                                // before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 221 - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x5d:
                                // Neighbour-three-back lookup subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)]);
                                break;
                            case 0x5e:
                                // Fixed entry sBox[153] and raw neighbour subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[153] - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x5f:
                                // Fixed entry sBox[41] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[41])];
                                break;
                            case 0x60:
                                // Fixed entry sBox[115] subtracted before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[115])];
                                break;
                            case 0x61:
                                // Fixed entry sBox[77] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[77]);
                                break;
                            case 0x62:
                                // Raw neighbour two back added, one rotation. Case 100 is
                                // identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x63:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes));
                                break;
                            case 100:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x65:
                                // Neighbour-four-back lookup added, no rotation. Cases 0xd6 and
                                // 0xef are identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x66:
                                // -120, raw neighbour subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 120 - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x67:
                                // Neighbour-three-back lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0x68:
                                // +90 without rotation. Case 0x9a also adds 90 but then rotates,
                                // so the two differ by c.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 90);
                                break;
                            case 0x69:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x6a:
                                // Fixed entry sBox[211] subtracted, raw neighbour added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[211] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0x6b:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x6c:
                                // Raw neighbour two back subtracted, one rotation. Cases 0x97 and
                                // 0xe5 are identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x6d:
                                // Previous-byte lookup added, no rotation. Case 0xbd is identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 110:
                                // 110 is 0x6e. +43 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 43);
                                break;
                            case 0x6f:
                                // Fixed entry sBox[96] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[96]);
                                break;
                            case 0x70:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x71:
                                // Previous-byte lookup and raw key subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)] - keyCode.GetNextByte());
                                break;
                            case 0x72:
                                // Fixed entry sBox[75] subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[75]);
                                break;
                            case 0x73:
                                // Neighbour lookup added, raw key subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte());
                                break;
                            case 0x74:
                                // -228 is the same as +28. The raw neighbour is added before one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 228 + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0x75:
                                // Neighbour lookup and raw key subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte());
                                break;
                            case 0x76:
                                // Previous-byte lookup subtracted, no rotation. Case 0xc2 is
                                // identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0x77:
                                // -192 is the same as +64, with the neighbour lookup subtracted
                                // before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 192 - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 120:
                                // 120 is 0x78. Fixed entry sBox[135] added, previous-byte lookup
                                // subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[135] - sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0x79:
                                // Raw previous byte added, key lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 1, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x7a:
                                // Neighbour-four-back lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x7b:
                                // -61, raw neighbour added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 61 + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0x7c:
                                // -250 is the same as +6, with the neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 250 + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x7d:
                                // Fixed entry sBox[133] and raw previous byte subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[133] - TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0x7e:
                                // Neighbour lookup and raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0x7f:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0x80:
                                // Fixed entry sBox[18] subtracted before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[18])];
                                break;
                            case 0x81:
                                // +251 is the same as -5, with the raw neighbour added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 251 + TryGetByte(i, i - 4, newBytes));
                                break;
                            case 130:
                                // 130 is 0x82. Fixed entry sBox[55] subtracted, raw previous byte
                                // added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[55] + TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0x83:
                                // Fixed entry sBox[109] added, neighbour lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[109] - sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0x84:
                                // Previous-byte lookup and key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x85:
                                // Fixed entry sBox[26] added, raw neighbour subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[26] - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x86:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x87:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0x88:
                                // -138 is the same as +118. Constant only, with no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 138);
                                break;
                            case 0x89:
                                // Raw neighbour and key lookup subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x8a:
                                // Fixed entry sBox[11] subtracted before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[11])];
                                break;
                            case 0x8b:
                                // Fixed entry sBox[53] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[53]);
                                break;
                            case 140:
                                // 140 is 0x8c. -91, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 91)];
                                break;
                            case 0x8d:
                                // Neighbour lookup and key lookup added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x8e:
                                // Raw neighbour four back subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x8f:
                                // +101, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 101)];
                                break;
                            case 0x90:
                                // Neighbour lookup added, raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0x91:
                                // Previous-byte lookup subtracted, key lookup added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x92:
                                // Fixed entry sBox[220] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[220]);
                                break;
                            case 0x93:
                                // Fixed entry sBox[149] subtracted before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[149])];
                                break;
                            case 0x94:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0x95:
                                // -148 is the same as +108, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 148);
                                break;
                            case 150:
                                // 150 is 0x96. Raw previous byte subtracted, raw key added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes) + keyCode.GetNextByte());
                                break;
                            case 0x97:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0x98:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[65])];
                                break;
                            case 0x99:
                                // +59, neighbour lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 59 - sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0x9a:
                                // +90 then one rotation, giving byte + 90 - c.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 90)];
                                break;
                            case 0x9b:
                                // Fixed entry sBox[251] subtracted, neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[251] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0x9c:
                                // +65, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 65)];
                                break;
                            case 0x9d:
                                // Fixed entry sBox[251] subtracted, raw neighbour two back added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[251] + TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0x9e:
                                // Fixed entry sBox[84] and raw neighbour subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[84] - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0x9f:
                                // Fixed entry sBox[1] and previous-byte lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[1] - sBox[TryGetByte(i, i - 1, newBytes)])];
                                break;
                            case 0xa0:
                                // Raw neighbour added, key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa1:
                                // -107, neighbour lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 107 + sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0xa2:
                                // Fixed entry sBox[229] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[229]);
                                break;
                            case 0xa3:
                                // +93 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 93);
                                break;
                            case 0xa4:
                                // +51, neighbour lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 51 + sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0xa5:
                                // Neighbour lookup and raw key subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)] - keyCode.GetNextByte());
                                break;
                            case 0xa6:
                                // Raw neighbour and raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 3, newBytes) - keyCode.GetNextByte())];
                                break;
                            case 0xa7:
                                // -251 is the same as +5, with the raw previous byte added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 251 + TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0xa8:
                                // -69, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 69)];
                                break;
                            case 0xa9:
                                // Fixed entry sBox[154] added, neighbour lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[154] - sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 170:
                                // 170 is 0xaa. Fixed entry sBox[120] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[120]);
                                break;
                            case 0xab:
                                // Fixed entry sBox[192] subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[192]);
                                break;
                            case 0xac:
                                // Neighbour lookup added, key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 2, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xad:
                                // -111, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 111)];
                                break;
                            case 0xae:
                                // -242 is the same as +14, with the raw neighbour subtracted
                                // before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 242 - TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0xaf:
                                // Raw neighbour added, raw key subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes) - keyCode.GetNextByte());
                                break;
                            case 0xb0:
                                // +127 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 127);
                                break;
                            case 0xb1:
                                // +250 is the same as -6, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 250)];
                                break;
                            case 0xb2:
                                // Neighbour-two-back lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0xb3:
                                // +105, raw neighbour subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 105 - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 180:
                                // 180 is 0xb4. -20 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 20);
                                break;
                            case 0xb5:
                                // Raw neighbour two back subtracted, no rotation. Case 0xb7 is
                                // identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0xb6:
                                // Raw neighbour two back added, no rotation. Case 0xba is
                                // identical.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0xb7:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0xb8:
                                // Fixed entry sBox[128] subtracted, neighbour lookup added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[128] + sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0xb9:
                                // +25 only.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 25);
                                break;
                            case 0xba:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0xbb:
                                // Neighbour-three-back lookup added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 3, newBytes)]);
                                break;
                            case 0xbc:
                                // Previous-byte lookup subtracted, one rotation. Case 190 is
                                // identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)])];
                                break;
                            case 0xbd:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 190:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)])];
                                break;
                            case 0xbf:
                                // Fixed entry sBox[57] subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[57]);
                                break;
                            case 0xc0:
                                // Raw neighbour subtracted, key lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xc1:
                                // Neighbour-two-back lookup subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 2, newBytes)]);
                                break;
                            case 0xc2:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0xc3:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0xc4:
                                // Fixed entry sBox[5] subtracted, raw neighbour added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[5] + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xc5:
                                // Fixed entry sBox[252] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[252])];
                                break;
                            case 0xc6:
                                // Fixed entry sBox[36] and raw neighbour added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[36] + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xc7:
                                // Raw neighbour and key lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 200:
                                // 200 is 0xc8. -215 is the same as +41, with the raw neighbour
                                // added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 215 + TryGetByte(i, i - 2, newBytes));
                                break;
                            case 0xc9:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes))];
                                break;
                            case 0xca:
                                // Fixed entry sBox[243] and raw neighbour added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[243] + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0xcb:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xcc:
                                // Raw neighbour and key lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xcd:
                                // +206, neighbour lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 206 - sBox[TryGetByte(i, i - 3, newBytes)])];
                                break;
                            case 0xce:
                                // -47, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 47)];
                                break;
                            case 0xcf:
                                // Raw neighbour added, key lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xd0:
                                // Raw neighbour subtracted, key lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 3, newBytes) + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xd1:
                                // Raw neighbour and key lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 2, newBytes) + sBox[keyCode.GetNextByte()]);
                                break;
                            case 210:
                                // 210 is 0xd2. Neighbour lookup subtracted, raw key added, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xd3:
                                // -72 with the previous-byte lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 72 - sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0xd4:
                                // Raw neighbour three back added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0xd5:
                                // +86, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 86)];
                                break;
                            case 0xd6:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0xd7:
                                // Neighbour lookup subtracted, raw key added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 4, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xd8:
                                // -141, raw neighbour subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 141 - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 0xd9:
                                // -160 is the same as +96, with the neighbour lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 160 + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 0xda:
                                // Previous-byte lookup and key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xdb:
                                // Raw neighbour added, key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 220:
                                // 220 is 0xdc. Neighbour lookup added, raw key subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)] - keyCode.GetNextByte());
                                break;
                            case 0xdd:
                                // Raw neighbour and key lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xde:
                                // Fixed entry sBox[83] subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[83]);
                                break;
                            case 0xdf:
                                // Neighbour-two-back lookup added, one rotation. Case 0xe1 is
                                // identical.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0xe0:
                                // Fixed entry sBox[199] subtracted, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[199]);
                                break;
                            case 0xe1:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0xe2:
                                // Fixed entry sBox[131] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[131])];
                                break;
                            case 0xe3:
                                // Fixed entry sBox[122] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[122])];
                                break;
                            case 0xe4:
                                // -133, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 133)];
                                break;
                            case 0xe5:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 2, newBytes))];
                                break;
                            case 230:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xe7:
                                // Fixed entry sBox[7] added, raw neighbour subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[7] - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xe8:
                                // Fixed entry sBox[202] added before one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[202])];
                                break;
                            case 0xe9:
                                // Fixed entry sBox[51] and neighbour lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[51] - sBox[TryGetByte(i, i - 3, newBytes)]);
                                break;
                            case 0xea:
                                // +13, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 13)];
                                break;
                            case 0xeb:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes));
                                break;
                            case 0xec:
                                // Neighbour lookup subtracted, key lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 3, newBytes)] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xed:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + TryGetByte(i, i - 3, newBytes));
                                break;
                            case 0xee:
                                // Fixed entry sBox[183] and previous-byte lookup added.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[183] + sBox[TryGetByte(i, i - 1, newBytes)]);
                                break;
                            case 0xef:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[TryGetByte(i, i - 4, newBytes)]);
                                break;
                            case 240:
                                // 240 is 0xf0. Raw neighbour added, key lookup subtracted, one
                                // rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + TryGetByte(i, i - 4, newBytes) - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xf1:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[33]);
                                break;
                            case 0xf2:
                                // +114, previous-byte lookup added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + 114 + sBox[TryGetByte(i, i - 1, newBytes)])];
                                break;
                            case 0xf3:
                                // -80, raw neighbour added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 80 + TryGetByte(i, i - 3, newBytes))];
                                break;
                            case 0xf4:
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - TryGetByte(i, i - 4, newBytes))];
                                break;
                            case 0xf5:
                                // Previous-byte lookup and key lookup subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - sBox[TryGetByte(i, i - 1, newBytes)] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xf6:
                                // Neighbour-two-back lookup subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 2, newBytes)])];
                                break;
                            case 0xf7:
                                // Fixed entry sBox[187] added, no rotation.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + sBox[187]);
                                break;
                            case 0xf8:
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - TryGetByte(i, i - 1, newBytes));
                                break;
                            case 0xf9:
                                // +84, raw neighbour four back subtracted.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] + 84 - TryGetByte(i, i - 4, newBytes));
                                break;
                            case 250:
                                // 250 is 0xfa. Fixed entry sBox[136] and neighbour lookup added,
                                // one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[136] + sBox[TryGetByte(i, i - 4, newBytes)])];
                                break;
                            case 0xfb:
                                // -254 is the same as +2 modulo 256, so byte 254 becomes 0.
                                newBytes[i] = lastByte = (Byte)(newBytes[i] - 254);
                                break;
                            case 0xfc:
                                // Neighbour lookup and raw key subtracted, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - sBox[TryGetByte(i, i - 2, newBytes)] - keyCode.GetNextByte())];
                                break;
                            case 0xfd:
                                // -64, then one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] - 64)];
                                break;
                            case 0xfe:
                                // Previous-byte lookup and raw key added, one rotation.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[TryGetByte(i, i - 1, newBytes)] + keyCode.GetNextByte())];
                                break;
                            case 0xff:
                                // Fixed entry sBox[249] added before one rotation; this is the
                                // last Medium formula.
                                newBytes[i] = lastByte = cBox[(Byte)(newBytes[i] + sBox[249])];
                                break;
                        }
                        // Required break, since C# does not let the Medium case fall into Low.
                        break;
                    case SecurityLevel.Low:
                        // Low draws its selector straight from keyCode, with no lastByte chaining,
                        // no reverse lookup and no neighbour reads. Each byte's result depends
                        // only on its own value, the tables and the draws, and lastByte stays 0
                        // throughout.
                        switch (keyCode.GetNextByte())
                        {
                            case 0x00:
                                // Constant shift by the fixed entry sBox[55], with no further
                                // draw.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[55]);
                                break;
                            case 0x01:
                                // One more draw, subtracted, then a rotation. Byte 20 with draw 5
                                // and c = 3 gives 15, then 12.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x02:
                                // Key lookup subtracted, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x03:
                                // -35, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 35)];
                                break;
                            case 0x04:
                                // Key lookup subtracted, no rotation. Case 0x05 is identical.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x05:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x06:
                                // One raw draw added, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x07:
                                // One raw draw subtracted, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x08:
                                // -104 only.
                                newBytes[i] = (Byte)(newBytes[i] - 104);
                                break;
                            case 0x09:
                                // Fixed entry sBox[247] added. Case 0x19 subtracts the same entry.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[247]);
                                break;
                            case 0x0a:
                                // +51 only.
                                newBytes[i] = (Byte)(newBytes[i] + 51);
                                break;
                            case 0x0b:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x0c:
                                // Fixed entry sBox[190] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[190])];
                                break;
                            case 0x0d:
                                // Fixed entry sBox[139] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[139])];
                                break;
                            case 0x0e:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x0f:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x10:
                                // +90 only.
                                newBytes[i] = (Byte)(newBytes[i] + 90);
                                break;
                            case 0x11:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x12:
                                // +95, then one rotation. Case 0x2e is identical.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 95)];
                                break;
                            case 0x13:
                                // -200 is the same as +56.
                                newBytes[i] = (Byte)(newBytes[i] - 200);
                                break;
                            case 0x14:
                                // Key lookup added, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x15:
                                // Key lookup added, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x16:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x17:
                                // Raw draw added, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0x18:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x19:
                                // Fixed entry sBox[247] subtracted, the opposite of case 0x09.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[247]);
                                break;
                            case 0x1a:
                                // +84, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 84)];
                                break;
                            case 0x1b:
                                // Fixed entry sBox[89] subtracted. Case 0x7f is identical.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[89]);
                                break;
                            case 0x1c:
                                // -244 is the same as +12.
                                newBytes[i] = (Byte)(newBytes[i] - 244);
                                break;
                            case 0x1d:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 30:
                                // 30 is 0x1e. Key lookup subtracted, one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x1f:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x20:
                                // +231 is the same as -25.
                                newBytes[i] = (Byte)(newBytes[i] + 231);
                                break;
                            case 0x21:
                                // -58 only.
                                newBytes[i] = (Byte)(newBytes[i] - 58);
                                break;
                            case 0x22:
                                // -144 is the same as +112.
                                newBytes[i] = (Byte)(newBytes[i] - 144);
                                break;
                            case 0x23:
                                // Fixed entry sBox[76] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[76])];
                                break;
                            case 0x24:
                                // +13, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 13)];
                                break;
                            case 0x25:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x26:
                                // +230 is the same as -26.
                                newBytes[i] = (Byte)(newBytes[i] + 230);
                                break;
                            case 0x27:
                                // -196 is the same as +60, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 196)];
                                break;
                            case 40:
                                // 40 is 0x28. Key lookup subtracted, one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x29:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x2a:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x2b:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x2c:
                                // Raw draw added, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0x2d:
                                // -12, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 12)];
                                break;
                            case 0x2e:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 95)];
                                break;
                            case 0x2f:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x30:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x31:
                                // Fixed entry sBox[18] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[18])];
                                break;
                            case 50:
                                // 50 is 0x32. A raw draw is subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x33:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x34:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x35:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x36:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x37:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x38:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x39:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x3a:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x3b:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 60:
                                // 60 is 0x3c. Fixed entry sBox[98] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[98])];
                                break;
                            case 0x3d:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x3e:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x3f:
                                // Fixed entry sBox[198] added, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[198]);
                                break;
                            case 0x40:
                                // +59, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 59)];
                                break;
                            case 0x41:
                                // -75 only.
                                newBytes[i] = (Byte)(newBytes[i] - 75);
                                break;
                            case 0x42:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x43:
                                // Fixed entry sBox[60] subtracted, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[60]);
                                break;
                            case 0x44:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x45:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 70:
                                // 70 is 0x46. Fixed entry sBox[170] subtracted; case 0xd8 is
                                // identical.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[170]);
                                break;
                            case 0x47:
                                // Fixed entry sBox[226] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[226]);
                                break;
                            case 0x48:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0x49:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x4a:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x4b:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0x4c:
                                // Fixed entry sBox[11] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[11]);
                                break;
                            case 0x4d:
                                // Fixed entry sBox[254] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[254]);
                                break;
                            case 0x4e:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x4f:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 80:
                                // 80 is 0x50. Key lookup added, one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x51:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0x52:
                                // Fixed entry sBox[180] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[180])];
                                break;
                            case 0x53:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x54:
                                // Fixed entry sBox[241] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[241])];
                                break;
                            case 0x55:
                                // +70 only.
                                newBytes[i] = (Byte)(newBytes[i] + 70);
                                break;
                            case 0x56:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x57:
                                // Fixed entry sBox[43] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[43]);
                                break;
                            case 0x58:
                                // +27 only. Case 0xb6 is identical.
                                newBytes[i] = (Byte)(newBytes[i] + 27);
                                break;
                            case 0x59:
                                // -208 is the same as +48.
                                newBytes[i] = (Byte)(newBytes[i] - 208);
                                break;
                            case 90:
                                // 90 is 0x5a. A raw draw is subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x5b:
                                // -26 only.
                                newBytes[i] = (Byte)(newBytes[i] - 26);
                                break;
                            case 0x5c:
                                // Fixed entry sBox[112] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[112]);
                                break;
                            case 0x5d:
                                // +161, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 161)];
                                break;
                            case 0x5e:
                                // Fixed entry sBox[208] added. Case 170 is identical.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[208]);
                                break;
                            case 0x5f:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x60:
                                // Fixed entry sBox[20] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[20]);
                                break;
                            case 0x61:
                                // +233 is the same as -23.
                                newBytes[i] = (Byte)(newBytes[i] + 233);
                                break;
                            case 0x62:
                                // +253 is the same as -3.
                                newBytes[i] = (Byte)(newBytes[i] + 253);
                                break;
                            case 0x63:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 100:
                                // 100 is 0x64. Fixed entry sBox[120] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[120])];
                                break;
                            case 0x65:
                                // Fixed entry sBox[214] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[214])];
                                break;
                            case 0x66:
                                // -209 is the same as +47.
                                newBytes[i] = (Byte)(newBytes[i] - 209);
                                break;
                            case 0x67:
                                // Fixed entry sBox[5] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[5])];
                                break;
                            case 0x68:
                                // +116 only.
                                newBytes[i] = (Byte)(newBytes[i] + 116);
                                break;
                            case 0x69:
                                // Fixed entry sBox[142] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[142])];
                                break;
                            case 0x6a:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x6b:
                                // -115 only.
                                newBytes[i] = (Byte)(newBytes[i] - 115);
                                break;
                            case 0x6c:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x6d:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 110:
                                // 110 is 0x6e. Fixed entry sBox[70] subtracted before one
                                // rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[70])];
                                break;
                            case 0x6f:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x70:
                                // +134, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 134)];
                                break;
                            case 0x71:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x72:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x73:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x74:
                                // -228 is the same as +28.
                                newBytes[i] = (Byte)(newBytes[i] - 228);
                                break;
                            case 0x75:
                                // -1 only. Byte 0 wraps to 255.
                                newBytes[i] = (Byte)(newBytes[i] - 1);
                                break;
                            case 0x76:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x77:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 120:
                                // 120 is 0x78. Key lookup added, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x79:
                                // -72, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 72)];
                                break;
                            case 0x7a:
                                // +142, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 142)];
                                break;
                            case 0x7b:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x7c:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x7d:
                                // Fixed entry sBox[243] added before one rotation. Case 0xd4 is
                                // identical.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[243])];
                                break;
                            case 0x7e:
                                // +160, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 160)];
                                break;
                            case 0x7f:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[89]);
                                break;
                            case 0x80:
                                // Fixed entry sBox[91] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[91]);
                                break;
                            case 0x81:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 130:
                                // 130 is 0x82. Fixed entry sBox[134] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[134]);
                                break;
                            case 0x83:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x84:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x85:
                                // Fixed entry sBox[86] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[86])];
                                break;
                            case 0x86:
                                // +216 is the same as -40.
                                newBytes[i] = (Byte)(newBytes[i] + 216);
                                break;
                            case 0x87:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x88:
                                // -228, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 228)];
                                break;
                            case 0x89:
                                // Fixed entry sBox[94] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[94]);
                                break;
                            case 0x8a:
                                // -176 is the same as +80.
                                newBytes[i] = (Byte)(newBytes[i] - 176);
                                break;
                            case 0x8b:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 140:
                                // 140 is 0x8c. -226, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 226)];
                                break;
                            case 0x8d:
                                // Fixed entry sBox[101] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[101]);
                                break;
                            case 0x8e:
                                // +21, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 21)];
                                break;
                            case 0x8f:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0x90:
                                // -38, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 38)];
                                break;
                            case 0x91:
                                // -185, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 185)];
                                break;
                            case 0x92:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0x93:
                                // +211, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 211)];
                                break;
                            case 0x94:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x95:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 150:
                                // 150 is 0x96. Key lookup added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0x97:
                                // -76, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 76)];
                                break;
                            case 0x98:
                                // -165 is the same as +91.
                                newBytes[i] = (Byte)(newBytes[i] - 165);
                                break;
                            case 0x99:
                                // +48, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 48)];
                                break;
                            case 0x9a:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0x9b:
                                // Fixed entry sBox[176] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[176])];
                                break;
                            case 0x9c:
                                // -177 is the same as +79.
                                newBytes[i] = (Byte)(newBytes[i] - 177);
                                break;
                            case 0x9d:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0x9e:
                                // +132 only.
                                newBytes[i] = (Byte)(newBytes[i] + 132);
                                break;
                            case 0x9f:
                                // Fixed entry sBox[239] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[239])];
                                break;
                            case 0xa0:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa1:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xa2:
                                // -211 is the same as +45.
                                newBytes[i] = (Byte)(newBytes[i] - 211);
                                break;
                            case 0xa3:
                                // +239 is the same as -17.
                                newBytes[i] = (Byte)(newBytes[i] + 239);
                                break;
                            case 0xa4:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xa5:
                                // -215, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 215)];
                                break;
                            case 0xa6:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xa7:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0xa8:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xa9:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 170:
                                // 170 is 0xaa. Fixed entry sBox[208] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[208]);
                                break;
                            case 0xab:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xac:
                                // Fixed entry sBox[185] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[185]);
                                break;
                            case 0xad:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xae:
                                // -59 only.
                                newBytes[i] = (Byte)(newBytes[i] - 59);
                                break;
                            case 0xaf:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xb0:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xb1:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0xb2:
                                // +197 is the same as -59, which matches case 0xae.
                                newBytes[i] = (Byte)(newBytes[i] + 197);
                                break;
                            case 0xb3:
                                // Fixed entry sBox[31] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[31])];
                                break;
                            case 180:
                                // 180 is 0xb4. Fixed entry sBox[219] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[219]);
                                break;
                            case 0xb5:
                                // +41, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 41)];
                                break;
                            case 0xb6:
                                newBytes[i] = (Byte)(newBytes[i] + 27);
                                break;
                            case 0xb7:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xb8:
                                // Fixed entry sBox[126] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[126])];
                                break;
                            case 0xb9:
                                // Fixed entry sBox[130] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[130])];
                                break;
                            case 0xba:
                                // Fixed entry sBox[214] added, no rotation.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[214]);
                                break;
                            case 0xbb:
                                // -201, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 201)];
                                break;
                            case 0xbc:
                                // Fixed entry sBox[95] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[95])];
                                break;
                            case 0xbd:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 190:
                                // 190 is 0xbe. -101, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 101)];
                                break;
                            case 0xbf:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xc0:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0xc1:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xc2:
                                // +205 is the same as -51.
                                newBytes[i] = (Byte)(newBytes[i] + 205);
                                break;
                            case 0xc3:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xc4:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0xc5:
                                // +61 only.
                                newBytes[i] = (Byte)(newBytes[i] + 61);
                                break;
                            case 0xc6:
                                // Fixed entry sBox[209] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[209]);
                                break;
                            case 0xc7:
                                // Fixed entry sBox[14] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[14]);
                                break;
                            case 200:
                                // 200 is 0xc8. A raw draw is subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xc9:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xca:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0xcb:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xcc:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xcd:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0xce:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xcf:
                                // Fixed entry sBox[92] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[92]);
                                break;
                            case 0xd0:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xd1:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 210:
                                // 210 is 0xd2. A raw draw is subtracted, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xd3:
                                // -97, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 97)];
                                break;
                            case 0xd4:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[243])];
                                break;
                            case 0xd5:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xd6:
                                // Fixed entry sBox[12] added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[12]);
                                break;
                            case 0xd7:
                                // Fixed entry sBox[62] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[62]);
                                break;
                            case 0xd8:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[170]);
                                break;
                            case 0xd9:
                                // Fixed entry sBox[90] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[90]);
                                break;
                            case 0xda:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xdb:
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 220:
                                // 220 is 0xdc. Fixed entry sBox[215] subtracted before one
                                // rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[215])];
                                break;
                            case 0xdd:
                                // Fixed entry sBox[135] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[135])];
                                break;
                            case 0xde:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xdf:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xe0:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xe1:
                                // Fixed entry sBox[244] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[244])];
                                break;
                            case 0xe2:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xe3:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + keyCode.GetNextByte())];
                                break;
                            case 0xe4:
                                // -113 only.
                                newBytes[i] = (Byte)(newBytes[i] - 113);
                                break;
                            case 0xe5:
                                // -40 only.
                                newBytes[i] = (Byte)(newBytes[i] - 40);
                                break;
                            case 230:
                                // 230 is 0xe6. -103, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 103)];
                                break;
                            case 0xe7:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xe8:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xe9:
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xea:
                                // +126 only.
                                newBytes[i] = (Byte)(newBytes[i] + 126);
                                break;
                            case 0xeb:
                                // Fixed entry sBox[129] subtracted before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - sBox[129])];
                                break;
                            case 0xec:
                                // Fixed entry sBox[47] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[47])];
                                break;
                            case 0xed:
                                // Fixed entry sBox[16] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[16])];
                                break;
                            case 0xee:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0xef:
                                // +220 is the same as -36.
                                newBytes[i] = (Byte)(newBytes[i] + 220);
                                break;
                            case 240:
                                // 240 is 0xf0. Key lookup added.
                                newBytes[i] = (Byte)(newBytes[i] + sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xf1:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xf2:
                                // -27, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 27)];
                                break;
                            case 0xf3:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 0xf4:
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[keyCode.GetNextByte()])];
                                break;
                            case 0xf5:
                                // Fixed entry sBox[105] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[105])];
                                break;
                            case 0xf6:
                                // +98 only.
                                newBytes[i] = (Byte)(newBytes[i] + 98);
                                break;
                            case 0xf7:
                                newBytes[i] = (Byte)(newBytes[i] + keyCode.GetNextByte());
                                break;
                            case 0xf8:
                                // Fixed entry sBox[29] subtracted.
                                newBytes[i] = (Byte)(newBytes[i] - sBox[29]);
                                break;
                            case 0xf9:
                                newBytes[i] = (Byte)(newBytes[i] - keyCode.GetNextByte());
                                break;
                            case 250:
                                // 250 is 0xfa. A raw draw is subtracted, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - keyCode.GetNextByte())];
                                break;
                            case 0xfb:
                                // -33, then one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] - 33)];
                                break;
                            case 0xfc:
                                // +117 only.
                                newBytes[i] = (Byte)(newBytes[i] + 117);
                                break;
                            case 0xfd:
                                newBytes[i] = (Byte)(newBytes[i] - sBox[keyCode.GetNextByte()]);
                                break;
                            case 0xfe:
                                // Fixed entry sBox[94] added before one rotation.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + sBox[94])];
                                break;
                            case 0xff:
                                // +80, then one rotation; this is the last Low formula.
                                newBytes[i] = cBox[(Byte)(newBytes[i] + 80)];
                                break;
                        }
                        // Required break ending the Low branch.
                        break;
                }
            }

            // The array both stages worked on. The caller's input has not been written.
            return newBytes;
        }

        /// <summary>
        /// Returns the byte at index, with substitutes when index falls outside the array. Encode
        /// always passes index = currentIndex - k for k from 1 to 4 along with the array being
        /// processed, so the values read are outputs already written earlier in the same per-byte
        /// pass.
        /// </summary>
        private Byte TryGetByte(int currentIndex , int index,Byte[] array)
        {
            // Index 0 counts as missing too, not only negative indexes. For currentIndex 2 and an
            // offset of 2, the formula gets newBytes[1] rather than newBytes[0].
            if (index <= 0)
            {
                // The previous position substitutes, so for currentIndex 1 every offset from 1 to
                // 4 yields newBytes[0]. At currentIndex 0 there is no earlier byte, so a key byte
                // is drawn instead. That extra draw happens only for the first byte and only in
                // formulas that read a neighbour, and it shifts every later draw.
                if (currentIndex != 0) return array[currentIndex - 1];
                else return keyCode.GetNextByte();
            }else
            {
                // An index past the end falls back to the element after currentIndex, or to the
                // last element when currentIndex is already at or beyond the final position.
                if (index < array.Length)
                {
                    return array[index];
                }else
                {
                    if (currentIndex < (array.Length -1)) return array[currentIndex + 1];
                    else return array[array.Length - 1];
                }
            }
        }

        /// <summary>
        /// Maps a position and a change code to a partner position for the swap pass. up counts the
        /// positions before index, and down counts index itself plus those after it, so each branch
        /// only moves as far as that side allows. Example with length 30: index 5 uses the forward
        /// table, index 15 the two-way table and index 25 the backward table.
        /// </summary>
        private int ChangeCode(Byte rawCode, int index, int length)
        {
            // Because down includes index, down > 10 means at least ten positions follow index.
            // That keeps index + 8 at or below length - 3.
            int up = index,down= length - index;
            // More than ten positions before index means index is at least 11, so index - 8 is at
            // least 3.
            if (up > 10)
            {
                // Both sides have room, so moves of up to eight in either direction stay inside 0
                // to length - 1.
                if (down > 10)
                {
                    // The code picks both direction and distance from this table, with distances
                    // of one to eight. Code 0x05 moves eight forward, so index 15 pairs with 23;
                    // code 0x00 moves seven back, so index 20 pairs with 13.
                    switch (rawCode)
                    {
                        case 0x00: return index - 7;
                        case 0x01: return index + 1;
                        case 0x02: return index - 7;
                        case 0x03: return index + 6;
                        case 0x04: return index - 2;
                        case 0x05: return index + 8;
                        case 0x06: return index - 3;
                        case 0x07: return index - 3;
                        case 0x08: return index + 4;
                        case 0x09: return index + 1;
                        case 0x0a: return index - 1;
                        case 0x0b: return index - 2;
                        case 0x0c: return index - 7;
                        case 0x0d: return index - 3;
                        case 0x0e: return index - 7;
                        case 0x0f: return index - 4;
                        case 0x10: return index - 4;
                        case 0x11: return index + 3;
                        case 0x12: return index - 4;
                        case 0x13: return index + 2;
                        case 0x14: return index - 5;
                        case 0x15: return index - 8;
                        case 0x16: return index + 7;
                        case 0x17: return index - 7;
                        case 0x18: return index + 7;
                        case 0x19: return index - 3;
                        case 0x1a: return index - 6;
                        case 0x1b: return index + 8;
                        case 0x1c: return index + 3;
                        case 0x1d: return index + 3;
                        case 0x1e: return index - 5;
                        case 0x1f: return index - 6;
                        case 0x20: return index - 4;
                        case 0x21: return index + 7;
                        case 0x22: return index + 8;
                        case 0x23: return index + 4;
                        case 0x24: return index + 7;
                        case 0x25: return index + 6;
                        case 0x26: return index + 3;
                        case 0x27: return index - 3;
                        case 0x28: return index - 4;
                        case 0x29: return index + 3;
                        case 0x2a: return index - 6;
                        case 0x2b: return index - 4;
                        case 0x2c: return index + 7;
                        case 0x2d: return index + 1;
                        case 0x2e: return index + 4;
                        case 0x2f: return index + 5;
                        case 0x30: return index - 6;
                        case 0x31: return index + 3;
                        case 0x32: return index - 5;
                        case 0x33: return index - 6;
                        case 0x34: return index + 8;
                        case 0x35: return index + 4;
                        case 0x36: return index + 8;
                        case 0x37: return index - 3;
                        case 0x38: return index + 6;
                        case 0x39: return index + 1;
                        case 0x3a: return index - 2;
                        case 0x3b: return index - 4;
                        case 0x3c: return index - 2;
                        case 0x3d: return index - 8;
                        case 0x3e: return index - 7;
                        case 0x3f: return index + 1;
                        case 0x40: return index - 3;
                        case 0x41: return index + 2;
                        case 0x42: return index - 2;
                        case 0x43: return index - 7;
                        case 0x44: return index - 8;
                        case 0x45: return index - 5;
                        case 0x46: return index - 7;
                        case 0x47: return index + 7;
                        case 0x48: return index + 4;
                        case 0x49: return index - 8;
                        case 0x4a: return index + 6;
                        case 0x4b: return index + 8;
                        case 0x4c: return index + 4;
                        case 0x4d: return index - 1;
                        case 0x4e: return index - 2;
                        case 0x4f: return index - 2;
                        case 0x50: return index - 6;
                        case 0x51: return index - 5;
                        case 0x52: return index - 8;
                        case 0x53: return index + 5;
                        case 0x54: return index + 2;
                        case 0x55: return index + 1;
                        case 0x56: return index + 5;
                        case 0x57: return index - 4;
                        case 0x58: return index + 3;
                        case 0x59: return index - 6;
                        case 0x5a: return index + 8;
                        case 0x5b: return index + 5;
                        case 0x5c: return index + 6;
                        case 0x5d: return index + 8;
                        case 0x5e: return index - 1;
                        case 0x5f: return index - 2;
                        case 0x60: return index - 2;
                        case 0x61: return index - 3;
                        case 0x62: return index + 1;
                        case 0x63: return index + 7;
                        case 0x64: return index + 6;
                        case 0x65: return index - 4;
                        case 0x66: return index + 4;
                        case 0x67: return index - 8;
                        case 0x68: return index - 6;
                        case 0x69: return index + 2;
                        case 0x6a: return index + 6;
                        case 0x6b: return index + 2;
                        case 0x6c: return index - 6;
                        case 0x6d: return index + 6;
                        case 0x6e: return index - 7;
                        case 0x6f: return index - 5;
                        case 0x70: return index + 5;
                        case 0x71: return index + 5;
                        case 0x72: return index - 1;
                        case 0x73: return index + 4;
                        case 0x74: return index + 4;
                        case 0x75: return index - 7;
                        case 0x76: return index + 2;
                        case 0x77: return index + 3;
                        case 120: return index - 7;
                        case 0x79: return index + 5;
                        case 0x7a: return index + 2;
                        case 0x7b: return index - 7;
                        case 0x7c: return index + 3;
                        case 0x7d: return index - 7;
                        case 0x7e: return index - 7;
                        case 0x7f: return index + 7;
                        case 0x80: return index - 7;
                        case 0x81: return index + 4;
                        case 130: return index + 5;
                        case 0x83: return index + 1;
                        case 0x84: return index + 1;
                        case 0x85: return index - 5;
                        case 0x86: return index + 7;
                        case 0x87: return index + 7;
                        case 0x88: return index - 5;
                        case 0x89: return index - 4;
                        case 0x8a: return index + 8;
                        case 0x8b: return index - 5;
                        case 140: return index - 7;
                        case 0x8d: return index - 7;
                        case 0x8e: return index + 8;
                        case 0x8f: return index - 8;
                        case 0x90: return index + 3;
                        case 0x91: return index + 7;
                        case 0x92: return index + 2;
                        case 0x93: return index - 7;
                        case 0x94: return index + 7;
                        case 0x95: return index + 4;
                        case 150: return index + 5;
                        case 0x97: return index - 6;
                        case 0x98: return index + 5;
                        case 0x99: return index + 7;
                        case 0x9a: return index + 2;
                        case 0x9b: return index + 3;
                        case 0x9c: return index + 1;
                        case 0x9d: return index - 1;
                        case 0x9e: return index + 8;
                        case 0x9f: return index - 7;
                        case 160: return index + 5;
                        case 0xa1: return index + 2;
                        case 0xa2: return index - 7;
                        case 0xa3: return index - 8;
                        case 0xa4: return index - 4;
                        case 0xa5: return index - 1;
                        case 0xa6: return index - 5;
                        case 0xa7: return index + 6;
                        case 0xa8: return index + 3;
                        case 0xa9: return index - 2;
                        case 170: return index - 4;
                        case 0xab: return index - 5;
                        case 0xac: return index + 3;
                        case 0xad: return index - 5;
                        case 0xae: return index - 3;
                        case 0xaf: return index - 1;
                        case 0xb0: return index - 8;
                        case 0xb1: return index + 2;
                        case 0xb2: return index + 8;
                        case 0xb3: return index + 8;
                        case 180: return index - 7;
                        case 0xb5: return index + 2;
                        case 0xb6: return index + 6;
                        case 0xb7: return index - 2;
                        case 0xb8: return index - 3;
                        case 0xb9: return index - 2;
                        case 0xba: return index + 2;
                        case 0xbb: return index + 5;
                        case 0xbc: return index - 2;
                        case 0xbd: return index + 7;
                        case 190: return index + 6;
                        case 0xbf: return index + 6;
                        case 0xc0: return index - 4;
                        case 0xc1: return index + 2;
                        case 0xc2: return index - 6;
                        case 0xc3: return index + 6;
                        case 0xc4: return index + 1;
                        case 0xc5: return index + 4;
                        case 0xc6: return index + 2;
                        case 0xc7: return index + 7;
                        case 0xc8: return index - 7;
                        case 0xc9: return index - 6;
                        case 0xca: return index + 1;
                        case 0xcb: return index - 2;
                        case 0xcc: return index - 1;
                        case 0xcd: return index - 5;
                        case 0xce: return index - 6;
                        case 0xcf: return index - 6;
                        case 0xd0: return index + 8;
                        case 0xd1: return index + 2;
                        case 210: return index - 8;
                        case 0xd3: return index - 5;
                        case 0xd4: return index - 7;
                        case 0xd5: return index - 7;
                        case 0xd6: return index - 2;
                        case 0xd7: return index + 8;
                        case 0xd8: return index - 7;
                        case 0xd9: return index + 8;
                        case 0xda: return index - 2;
                        case 0xdb: return index + 1;
                        case 220: return index - 4;
                        case 0xdd: return index + 1;
                        case 0xde: return index + 3;
                        case 0xdf: return index - 1;
                        case 0xe0: return index + 2;
                        case 0xe1: return index + 6;
                        case 0xe2: return index - 6;
                        case 0xe3: return index + 3;
                        case 0xe4: return index + 7;
                        case 0xe5: return index - 2;
                        case 230: return index + 3;
                        case 0xe7: return index + 2;
                        case 0xe8: return index - 2;
                        case 0xe9: return index - 4;
                        case 0xea: return index - 2;
                        case 0xeb: return index - 5;
                        case 0xec: return index - 8;
                        case 0xed: return index + 5;
                        case 0xee: return index + 1;
                        case 0xef: return index + 1;
                        case 240: return index - 3;
                        case 0xf1: return index + 2;
                        case 0xf2: return index + 1;
                        case 0xf3: return index + 5;
                        case 0xf4: return index + 3;
                        case 0xf5: return index - 4;
                        case 0xf6: return index + 6;
                        case 0xf7: return index - 1;
                        case 0xf8: return index + 7;
                        case 0xf9: return index + 4;
                        case 250: return index - 8;
                        case 0xfb: return index + 6;
                        case 0xfc: return index + 1;
                        case 0xfd: return index + 3;
                        case 0xfe: return index + 3;
                        case 0xff: return index - 6;
                    }
                }else
                {
                    // Near the end: every entry in this table moves backward by one to eight, so
                    // the partner never passes the last position. Example: length 20, index 15
                    // (down 5) and code 0x03 give 7.
                    switch (rawCode)
                    {
                        case 0x00: return index - 4;
                        case 0x01: return index - 1;
                        case 0x02: return index - 2;
                        case 0x03: return index - 8;
                        case 0x04: return index - 7;
                        case 0x05: return index - 3;
                        case 0x06: return index - 1;
                        case 0x07: return index - 1;
                        case 0x08: return index - 3;
                        case 0x09: return index - 6;
                        case 0x0a: return index - 5;
                        case 0x0b: return index - 2;
                        case 0x0c: return index - 6;
                        case 0x0d: return index - 5;
                        case 0x0e: return index - 7;
                        case 0x0f: return index - 1;
                        case 0x10: return index - 4;
                        case 0x11: return index - 5;
                        case 0x12: return index - 8;
                        case 0x13: return index - 5;
                        case 0x14: return index - 5;
                        case 0x15: return index - 6;
                        case 0x16: return index - 5;
                        case 0x17: return index - 8;
                        case 0x18: return index - 8;
                        case 0x19: return index - 5;
                        case 0x1a: return index - 8;
                        case 0x1b: return index - 1;
                        case 0x1c: return index - 3;
                        case 0x1d: return index - 5;
                        case 0x1e: return index - 8;
                        case 0x1f: return index - 4;
                        case 0x20: return index - 1;
                        case 0x21: return index - 2;
                        case 0x22: return index - 2;
                        case 0x23: return index - 1;
                        case 0x24: return index - 1;
                        case 0x25: return index - 8;
                        case 0x26: return index - 3;
                        case 0x27: return index - 3;
                        case 40: return index - 6;
                        case 0x29: return index - 4;
                        case 0x2a: return index - 5;
                        case 0x2b: return index - 4;
                        case 0x2c: return index - 4;
                        case 0x2d: return index - 4;
                        case 0x2e: return index - 1;
                        case 0x2f: return index - 5;
                        case 0x30: return index - 1;
                        case 0x31: return index - 2;
                        case 50: return index - 2;
                        case 0x33: return index - 5;
                        case 0x34: return index - 7;
                        case 0x35: return index - 1;
                        case 0x36: return index - 1;
                        case 0x37: return index - 6;
                        case 0x38: return index - 4;
                        case 0x39: return index - 3;
                        case 0x3a: return index - 1;
                        case 0x3b: return index - 2;
                        case 60: return index - 3;
                        case 0x3d: return index - 1;
                        case 0x3e: return index - 6;
                        case 0x3f: return index - 7;
                        case 0x40: return index - 6;
                        case 0x41: return index - 1;
                        case 0x42: return index - 2;
                        case 0x43: return index - 4;
                        case 0x44: return index - 4;
                        case 0x45: return index - 6;
                        case 70: return index - 8;
                        case 0x47: return index - 4;
                        case 0x48: return index - 2;
                        case 0x49: return index - 5;
                        case 0x4a: return index - 8;
                        case 0x4b: return index - 1;
                        case 0x4c: return index - 2;
                        case 0x4d: return index - 2;
                        case 0x4e: return index - 4;
                        case 0x4f: return index - 5;
                        case 80: return index - 5;
                        case 0x51: return index - 4;
                        case 0x52: return index - 1;
                        case 0x53: return index - 1;
                        case 0x54: return index - 3;
                        case 0x55: return index - 3;
                        case 0x56: return index - 5;
                        case 0x57: return index - 8;
                        case 0x58: return index - 2;
                        case 0x59: return index - 5;
                        case 90: return index - 6;
                        case 0x5b: return index - 7;
                        case 0x5c: return index - 8;
                        case 0x5d: return index - 1;
                        case 0x5e: return index - 1;
                        case 0x5f: return index - 6;
                        case 0x60: return index - 6;
                        case 0x61: return index - 7;
                        case 0x62: return index - 6;
                        case 0x63: return index - 3;
                        case 100: return index - 2;
                        case 0x65: return index - 6;
                        case 0x66: return index - 1;
                        case 0x67: return index - 3;
                        case 0x68: return index - 3;
                        case 0x69: return index - 7;
                        case 0x6a: return index - 3;
                        case 0x6b: return index - 3;
                        case 0x6c: return index - 1;
                        case 0x6d: return index - 8;
                        case 0x6e: return index - 4;
                        case 0x6f: return index - 3;
                        case 0x70: return index - 7;
                        case 0x71: return index - 4;
                        case 0x72: return index - 6;
                        case 0x73: return index - 8;
                        case 0x74: return index - 1;
                        case 0x75: return index - 5;
                        case 0x76: return index - 4;
                        case 0x77: return index - 4;
                        case 120: return index - 4;
                        case 0x79: return index - 2;
                        case 0x7a: return index - 3;
                        case 0x7b: return index - 8;
                        case 0x7c: return index - 1;
                        case 0x7d: return index - 2;
                        case 0x7e: return index - 4;
                        case 0x7f: return index - 2;
                        case 0x80: return index - 5;
                        case 0x81: return index - 3;
                        case 130: return index - 3;
                        case 0x83: return index - 4;
                        case 0x84: return index - 5;
                        case 0x85: return index - 2;
                        case 0x86: return index - 3;
                        case 0x87: return index - 7;
                        case 0x88: return index - 3;
                        case 0x89: return index - 6;
                        case 0x8a: return index - 7;
                        case 0x8b: return index - 5;
                        case 140: return index - 8;
                        case 0x8d: return index - 3;
                        case 0x8e: return index - 7;
                        case 0x8f: return index - 2;
                        case 0x90: return index - 1;
                        case 0x91: return index - 4;
                        case 0x92: return index - 8;
                        case 0x93: return index - 5;
                        case 0x94: return index - 3;
                        case 0x95: return index - 1;
                        case 150: return index - 6;
                        case 0x97: return index - 2;
                        case 0x98: return index - 4;
                        case 0x99: return index - 3;
                        case 0x9a: return index - 7;
                        case 0x9b: return index - 8;
                        case 0x9c: return index - 4;
                        case 0x9d: return index - 2;
                        case 0x9e: return index - 2;
                        case 0x9f: return index - 1;
                        case 160: return index - 4;
                        case 0xa1: return index - 2;
                        case 0xa2: return index - 6;
                        case 0xa3: return index - 7;
                        case 0xa4: return index - 5;
                        case 0xa5: return index - 1;
                        case 0xa6: return index - 6;
                        case 0xa7: return index - 6;
                        case 0xa8: return index - 1;
                        case 0xa9: return index - 8;
                        case 0xaa: return index - 6;
                        case 0xab: return index - 3;
                        case 0xac: return index - 7;
                        case 0xad: return index - 7;
                        case 0xae: return index - 4;
                        case 0xaf: return index - 2;
                        case 0xb0: return index - 4;
                        case 0xb1: return index - 1;
                        case 0xb2: return index - 7;
                        case 0xb3: return index - 6;
                        case 180: return index - 3;
                        case 0xb5: return index - 8;
                        case 0xb6: return index - 8;
                        case 0xb7: return index - 5;
                        case 0xb8: return index - 6;
                        case 0xb9: return index - 2;
                        case 0xba: return index - 8;
                        case 0xbb: return index - 2;
                        case 0xbc: return index - 3;
                        case 0xbd: return index - 4;
                        case 190: return index - 4;
                        case 0xbf: return index - 1;
                        case 0xc0: return index - 5;
                        case 0xc1: return index - 7;
                        case 0xc2: return index - 2;
                        case 0xc3: return index - 7;
                        case 0xc4: return index - 6;
                        case 0xc5: return index - 1;
                        case 0xc6: return index - 5;
                        case 0xc7: return index - 8;
                        case 0xc8: return index - 6;
                        case 0xc9: return index - 2;
                        case 0xca: return index - 4;
                        case 0xcb: return index - 4;
                        case 0xcc: return index - 4;
                        case 0xcd: return index - 4;
                        case 0xce: return index - 4;
                        case 0xcf: return index - 5;
                        case 0xd0: return index - 7;
                        case 0xd1: return index - 6;
                        case 210: return index - 5;
                        case 0xd3: return index - 3;
                        case 0xd4: return index - 4;
                        case 0xd5: return index - 4;
                        case 0xd6: return index - 7;
                        case 0xd7: return index - 4;
                        case 0xd8: return index - 2;
                        case 0xd9: return index - 2;
                        case 0xda: return index - 2;
                        case 0xdb: return index - 3;
                        case 220: return index - 1;
                        case 0xdd: return index - 4;
                        case 0xde: return index - 4;
                        case 0xdf: return index - 6;
                        case 0xe0: return index - 5;
                        case 0xe1: return index - 5;
                        case 0xe2: return index - 6;
                        case 0xe3: return index - 8;
                        case 0xe4: return index - 6;
                        case 0xe5: return index - 6;
                        case 230: return index - 5;
                        case 0xe7: return index - 4;
                        case 0xe8: return index - 5;
                        case 0xe9: return index - 7;
                        case 0xea: return index - 1;
                        case 0xeb: return index - 1;
                        case 0xec: return index - 4;
                        case 0xed: return index - 4;
                        case 0xee: return index - 1;
                        case 0xef: return index - 3;
                        case 240: return index - 7;
                        case 0xf1: return index - 4;
                        case 0xf2: return index - 4;
                        case 0xf3: return index - 6;
                        case 0xf4: return index - 8;
                        case 0xf5: return index - 1;
                        case 0xf6: return index - 6;
                        case 0xf7: return index - 1;
                        case 0xf8: return index - 8;
                        case 0xf9: return index - 6;
                        case 250: return index - 5;
                        case 0xfb: return index - 4;
                        case 0xfc: return index - 7;
                        case 0xfd: return index - 2;
                        case 0xfe: return index - 7;
                        case 0xff: return index - 2;
                    }
                }
            }
            else
            {
                // Near the start with room after: every entry in this table moves forward by one
                // to eight, and index + 8 stays at most length - 3. Example: index 0 with code
                // 0x01 gives 8.
                if (down > 10)
                {
                    switch (rawCode)
                    {
                        case 0x00: return index + 3;
                        case 0x01: return index + 8;
                        case 0x02: return index + 1;
                        case 0x03: return index + 7;
                        case 0x04: return index + 3;
                        case 0x05: return index + 1;
                        case 0x06: return index + 1;
                        case 0x07: return index + 3;
                        case 0x08: return index + 7;
                        case 0x09: return index + 4;
                        case 0x0a: return index + 7;
                        case 0x0b: return index + 8;
                        case 0x0c: return index + 5;
                        case 0x0d: return index + 3;
                        case 0x0e: return index + 7;
                        case 0x0f: return index + 3;
                        case 0x10: return index + 3;
                        case 0x11: return index + 2;
                        case 0x12: return index + 7;
                        case 0x13: return index + 2;
                        case 0x14: return index + 4;
                        case 0x15: return index + 6;
                        case 0x16: return index + 4;
                        case 0x17: return index + 3;
                        case 0x18: return index + 5;
                        case 0x19: return index + 3;
                        case 0x1a: return index + 5;
                        case 0x1b: return index + 7;
                        case 0x1c: return index + 3;
                        case 0x1d: return index + 6;
                        case 0x1e: return index + 7;
                        case 0x1f: return index + 7;
                        case 0x20: return index + 4;
                        case 0x21: return index + 6;
                        case 0x22: return index + 5;
                        case 0x23: return index + 3;
                        case 0x24: return index + 6;
                        case 0x25: return index + 3;
                        case 0x26: return index + 1;
                        case 0x27: return index + 6;
                        case 40: return index + 2;
                        case 0x29: return index + 6;
                        case 0x2a: return index + 1;
                        case 0x2b: return index + 1;
                        case 0x2c: return index + 3;
                        case 0x2d: return index + 3;
                        case 0x2e: return index + 6;
                        case 0x2f: return index + 3;
                        case 0x30: return index + 4;
                        case 0x31: return index + 7;
                        case 50: return index + 4;
                        case 0x33: return index + 3;
                        case 0x34: return index + 8;
                        case 0x35: return index + 7;
                        case 0x36: return index + 1;
                        case 0x37: return index + 5;
                        case 0x38: return index + 5;
                        case 0x39: return index + 7;
                        case 0x3a: return index + 3;
                        case 0x3b: return index + 8;
                        case 60: return index + 5;
                        case 0x3d: return index + 3;
                        case 0x3e: return index + 1;
                        case 0x3f: return index + 2;
                        case 0x40: return index + 6;
                        case 0x41: return index + 1;
                        case 0x42: return index + 4;
                        case 0x43: return index + 7;
                        case 0x44: return index + 6;
                        case 0x45: return index + 4;
                        case 70: return index + 6;
                        case 0x47: return index + 1;
                        case 0x48: return index + 1;
                        case 0x49: return index + 2;
                        case 0x4a: return index + 1;
                        case 0x4b: return index + 6;
                        case 0x4c: return index + 6;
                        case 0x4d: return index + 4;
                        case 0x4e: return index + 8;
                        case 0x4f: return index + 2;
                        case 80: return index + 6;
                        case 0x51: return index + 2;
                        case 0x52: return index + 4;
                        case 0x53: return index + 5;
                        case 0x54: return index + 2;
                        case 0x55: return index + 5;
                        case 0x56: return index + 7;
                        case 0x57: return index + 6;
                        case 0x58: return index + 5;
                        case 0x59: return index + 1;
                        case 90: return index + 7;
                        case 0x5b: return index + 8;
                        case 0x5c: return index + 1;
                        case 0x5d: return index + 2;
                        case 0x5e: return index + 1;
                        case 0x5f: return index + 7;
                        case 0x60: return index + 6;
                        case 0x61: return index + 7;
                        case 0x62: return index + 3;
                        case 0x63: return index + 3;
                        case 100: return index + 8;
                        case 0x65: return index + 7;
                        case 0x66: return index + 5;
                        case 0x67: return index + 8;
                        case 0x68: return index + 2;
                        case 0x69: return index + 4;
                        case 0x6a: return index + 2;
                        case 0x6b: return index + 7;
                        case 0x6c: return index + 7;
                        case 0x6d: return index + 4;
                        case 0x6e: return index + 7;
                        case 0x6f: return index + 2;
                        case 0x70: return index + 7;
                        case 0x71: return index + 1;
                        case 0x72: return index + 2;
                        case 0x73: return index + 3;
                        case 0x74: return index + 7;
                        case 0x75: return index + 5;
                        case 0x76: return index + 1;
                        case 0x77: return index + 2;
                        case 120: return index + 2;
                        case 0x79: return index + 7;
                        case 0x7a: return index + 2;
                        case 0x7b: return index + 6;
                        case 0x7c: return index + 6;
                        case 0x7d: return index + 6;
                        case 0x7e: return index + 1;
                        case 0x7f: return index + 7;
                        case 0x80: return index + 1;
                        case 0x81: return index + 2;
                        case 130: return index + 8;
                        case 0x83: return index + 8;
                        case 0x84: return index + 1;
                        case 0x85: return index + 5;
                        case 0x86: return index + 3;
                        case 0x87: return index + 7;
                        case 0x88: return index + 6;
                        case 0x89: return index + 5;
                        case 0x8a: return index + 3;
                        case 0x8b: return index + 6;
                        case 0x8c: return index + 3;
                        case 0x8d: return index + 1;
                        case 0x8e: return index + 7;
                        case 0x8f: return index + 2;
                        case 0x90: return index + 3;
                        case 0x91: return index + 6;
                        case 0x92: return index + 1;
                        case 0x93: return index + 8;
                        case 0x94: return index + 8;
                        case 0x95: return index + 6;
                        case 150: return index + 8;
                        case 0x97: return index + 2;
                        case 0x98: return index + 6;
                        case 0x99: return index + 2;
                        case 0x9a: return index + 2;
                        case 0x9b: return index + 1;
                        case 0x9c: return index + 6;
                        case 0x9d: return index + 8;
                        case 0x9e: return index + 2;
                        case 0x9f: return index + 4;
                        case 160: return index + 4;
                        case 0xa1: return index + 3;
                        case 0xa2: return index + 6;
                        case 0xa3: return index + 6;
                        case 0xa4: return index + 5;
                        case 0xa5: return index + 8;
                        case 0xa6: return index + 1;
                        case 0xa7: return index + 3;
                        case 0xa8: return index + 6;
                        case 0xa9: return index + 4;
                        case 170: return index + 6;
                        case 0xab: return index + 3;
                        case 0xac: return index + 2;
                        case 0xad: return index + 4;
                        case 0xae: return index + 7;
                        case 0xaf: return index + 2;
                        case 0xb0: return index + 8;
                        case 0xb1: return index + 1;
                        case 0xb2: return index + 3;
                        case 0xb3: return index + 1;
                        case 180: return index + 6;
                        case 0xb5: return index + 1;
                        case 0xb6: return index + 8;
                        case 0xb7: return index + 4;
                        case 0xb8: return index + 2;
                        case 0xb9: return index + 6;
                        case 0xba: return index + 2;
                        case 0xbb: return index + 8;
                        case 0xbc: return index + 4;
                        case 0xbd: return index + 2;
                        case 190: return index + 2;
                        case 0xbf: return index + 6;
                        case 0xc0: return index + 3;
                        case 0xc1: return index + 8;
                        case 0xc2: return index + 2;
                        case 0xc3: return index + 8;
                        case 0xc4: return index + 3;
                        case 0xc5: return index + 2;
                        case 0xc6: return index + 6;
                        case 0xc7: return index + 3;
                        case 0xc8: return index + 5;
                        case 0xc9: return index + 7;
                        case 0xca: return index + 2;
                        case 0xcb: return index + 5;
                        case 0xcc: return index + 8;
                        case 0xcd: return index + 6;
                        case 0xce: return index + 1;
                        case 0xcf: return index + 3;
                        case 0xd0: return index + 3;
                        case 0xd1: return index + 1;
                        case 210: return index + 1;
                        case 0xd3: return index + 6;
                        case 0xd4: return index + 5;
                        case 0xd5: return index + 2;
                        case 0xd6: return index + 7;
                        case 0xd7: return index + 4;
                        case 0xd8: return index + 4;
                        case 0xd9: return index + 3;
                        case 0xda: return index + 4;
                        case 0xdb: return index + 7;
                        case 220: return index + 7;
                        case 0xdd: return index + 2;
                        case 0xde: return index + 7;
                        case 0xdf: return index + 4;
                        case 0xe0: return index + 3;
                        case 0xe1: return index + 8;
                        case 0xe2: return index + 1;
                        case 0xe3: return index + 3;
                        case 0xe4: return index + 2;
                        case 0xe5: return index + 8;
                        case 230: return index + 7;
                        case 0xe7: return index + 7;
                        case 0xe8: return index + 4;
                        case 0xe9: return index + 1;
                        case 0xea: return index + 4;
                        case 0xeb: return index + 7;
                        case 0xec: return index + 7;
                        case 0xed: return index + 3;
                        case 0xee: return index + 4;
                        case 0xef: return index + 5;
                        case 240: return index + 6;
                        case 0xf1: return index + 7;
                        case 0xf2: return index + 5;
                        case 0xf3: return index + 4;
                        case 0xf4: return index + 2;
                        case 0xf5: return index + 5;
                        case 0xf6: return index + 2;
                        case 0xf7: return index + 1;
                        case 0xf8: return index + 1;
                        case 0xf9: return index + 7;
                        case 250: return index + 4;
                        case 0xfb: return index + 1;
                        case 0xfc: return index + 6;
                        case 0xfd: return index + 7;
                        case 0xfe: return index + 5;
                        case 0xff: return index + 4;
                    }
                }else
                {
                    // Short arrays where both sides have ten or fewer positions. A single step
                    // back or forward is chosen by the high bit of rawCode. up > 0 makes index - 1
                    // valid and down > 1 makes index + 1 valid. Example: length 15, index 7 and
                    // code 0x90 give 8.
                    if (down > 1 && up > 0)
                    {
                        if (rawCode < 0x80) return index - 1;
                        else return index + 1;
                    }else
                    {
                        // Reached when index is 0 or the last position in a short array, and it
                        // returns 0. In the swap pass every array exceeds ten bytes, so this can
                        // only happen at position 10 of an 11-byte input, which then trades places
                        // with position 0.
                        return 0;
                    }
                }
            }
            // Reached only when rawCode matches no case of the chosen table. The position is
            // returned unchanged, so the swap leaves the array as it is.
            return index;
        }
    }
}

/*
 * Packs integers into fixed-width bit fields of a BitArray and reads them back, with the most
 * significant bit at the lowest index. Each write method returns a new array that holds one value.
 * ReadNumberFromBinary extracts a field from any offset and, when asked, reads it as two's
 * complement; the signed and unsigned readers are thin wrappers around it.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Jalsato.Ville
{
    public class BinaryIO
    {
        /// <summary>
        /// 指定符号付き数値を指定bit長のバイナリに変換する
        /// </summary>
        /// <returns>Ok=変換されたビットstream,Error=null</returns>
        public static BitArray WriteSignedNumberToBinary(int pNum, int pBinLength)
        {
            BitArray mBinArray = new BitArray(pBinLength);
            
            for (int i = 1; i <= pBinLength; i++)
            {
                // The least significant bit goes to the last index: 5 in 3 bits gives true, false,
                // true.
                mBinArray[pBinLength - i] = ((pNum & 0x1) == 1) ? true : false;
                pNum >>= 1;
            }
            
            // Leftover bits mean the value did not fit: 9 in 3 bits leaves 1, so the method
            // returns null. A negative value stays negative under the arithmetic shift, so it is
            // written as its low two's-complement bits, for example -3 in 4 bits as 1101.
            if (pNum > 0)
            {
                Debug.LogError("[BinaryIO.WriteSignedNumberToBinary] Bad binary length");
                return null;
            }
            
            return mBinArray;
        }
        
        /// <summary>
        /// 指定符号なし数値を指定bit長のバイナリに変換する
        /// </summary>
        /// <returns>Ok=変換されたビットstream,Error=null</returns>
        public static BitArray WriteUnsignedNumberToBinary(UInt32 pNum, int pBinLength)
        {
            BitArray mBinArray = new BitArray(pBinLength);
            
            for (int i = 1; i <= pBinLength; i++)
            {
                mBinArray[pBinLength - i] = ((pNum & 0x1) == 1) ? true : false;
                pNum >>= 1;
            }
            
            if (pNum > 0)
            {
                Debug.LogError("[BinaryIO.WriteSignedNumberToBinary] Bad binary length");
                return null;
            }
            
            return mBinArray;
        }
        
        /// <summary>
        /// 指定符号なし数値を指定bit長のバイナリに変換する
        /// </summary>
        /// <returns>Ok=変換されたビットstream,Error=null</returns>
        public static BitArray WriteUnsignedNumberToBinary(int pNum, int pBinLength)
        {
            // Convert.ToUInt32 throws OverflowException for a negative value.
            UInt32 mNum =  Convert.ToUInt32(pNum);
            return WriteUnsignedNumberToBinary(mNum, pBinLength);
        }

        /// <summary>
        /// bin配列中から指定したオフセットから指定bit長の数値を読み込む
        /// </summary>
        public static int ReadNumberFromBinary(out bool pResult, BitArray pBin, int pOffset, int pLength, bool pSigned)
        {
            pResult = true;
            if (pBin.Length < pOffset + pLength)
            {
                Debug.LogError("[BinaryIO.ReadNumberFromBinary] Bad binary length");
                pResult = false;
                return 0;
            }
            
            int mNum = 0;
            int mLengthCopy = pLength;
            // The loop walks from the field's last bit back to pOffset, giving the last bit weight
            // 1 and pBin[pOffset] the highest weight.
            int mOffsetCopy = pOffset + pLength;
            while (mLengthCopy > 0)
            {
                if (pBin[mOffsetCopy - 1])
                {
                    mNum |= (1 << (pLength - mLengthCopy));
                }
                mLengthCopy--;
                mOffsetCopy--;
            }
            
            if (pSigned && pBin[pOffset])
            {
                // When the top bit is set, 2^pLength is subtracted: bits 1101 read as 13, then 13
                // - 16 = -3.
                mNum = -((1 << pLength) - mNum);
            }
            
            return mNum;
        }
        
        /// <summary>
        /// 指定位置から指定bit鉢の符号付き数値を読み込む
        /// </summary>
        public static int ReadSignedNumberFromBinary(out bool pResult, BitArray pBin, int pOffset, int pLength)
        {
            return BinaryIO.ReadNumberFromBinary(out pResult, pBin, pOffset, pLength, true);
        }
        
        /// <summary>
        /// 指定位置から指定bit鉢の符号なし数値を読み込む
        /// </summary>
        public static UInt32 ReadUnsignedNumberFromBinary(out bool pResult, BitArray pBin, int pOffset, int pLength)
        {
            // The unchecked cast keeps the bit pattern of the int result.
            return unchecked((UInt32)BinaryIO.ReadNumberFromBinary(out pResult, pBin, pOffset, pLength, false));
        }

    }
}

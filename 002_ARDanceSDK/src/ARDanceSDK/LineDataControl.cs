using UnityEngine;
using System.Collections.Generic;
using System;

namespace ARDanceSDK
{
    /// <summary>
    /// Keeps the last five frames of joints in a shared static buffer, so every caller across all
    /// instances feeds one history.
    /// </summary>
    public class LineDataControl
    {
        static List<List<Vector3>> vector3List = new List<List<Vector3>>();
        public static List<Vector3> LineSmoothControl(List<Vector3> tempList)
        {
            // The caller's list is stored as is, so changing it afterwards also changes the
            // history.
            vector3List.Add(tempList);

            if (vector3List.Count > 5)
            {
                vector3List.Remove(vector3List[0]);
            }

            // Until five frames have arrived, the newest frame is returned unsmoothed.
            if (vector3List.Count < 5)
            {
                return vector3List[vector3List.Count - 1];
            }

            //vector3List[0]是第一个数据，vector3List[0].Count是该数据里面的骨骼点个数
            //表示计算每个骨骼点的平滑数据
            List<Vector3> returnList = new List<Vector3>();
            // Every stored frame must have at least as many joints as the oldest one, or indexing
            // fails.
            for (int i = 0; i < vector3List[0].Count; i++)
            {
                List<Vector3> trueList = new List<Vector3>();
                for (int j = 0; j < vector3List.Count; j++)
                {
                    trueList.Add(vector3List[j][i]);
                }
                //将计算后平滑的值存在数组中
                Vector3 smoothV3 = LinearSmooth5(trueList.ToArray());
                returnList.Add(smoothV3);
            }
            //返回平滑的数据
            return returnList;
        }



        /// <summary>
        /// 3点滤波
        /// </summary>
        /// <param name="dataIn">滤波前的数据数组</param>
        /// <returns>滤波后的数据数组</returns>
        /// <remarks>
        /// 平滑公式。兼顾除自身以外剩余两点进行平均运算。一定程度上滤除了噪声
        /// 在三角分窗函数的基础上增加了左右点个数一样的设置，采用y（i）=（x（i - 1）+ x（i）+ x（i + 1））/ 3
        /// 分别可表示成y（i）=（5x（i）+ 2x（i + 1）– x（i + 2））/ 6
        /// 中间部位为y（i）=（x（i - 1）+ x（i）+ x（i + 1））/ 3
        /// 和y（i）=（5x（i）+ 2x（i - 1）– x（i - 2））/ 6 两段
        /// 虽然经过实验结果表明三点滤波效果不及五点滤波 
        /// 但是在那些急需要快速处理的场合
        /// 十点滤波和七点滤波的计算速度过慢 不能完全保证实时处理的要求是也许可以将三点平滑滤波作为一种选择
        ///
        /// 本质是低通滤波，当阶数越多的移动滤波，频率通过带越窄
        /// dataIn为滤波前数据数组
        /// </remarks>
        private Vector3[] LinearSmooth3(Vector3[] dataIn)
        {
             Vector3[] dataOut = new Vector3[dataIn.Length];
            int n = dataIn.Length;
            if (n < 3)
            {
                for (int i = 0; i <= n - 1; i++)
                {
                    dataOut[i] = dataIn[i];
                }
            }
            else
            {
                dataOut[0] = (5 * dataIn[0] + 2 * dataIn[1] - 1 * dataIn[2]) / 6;
                for (int i = 1; i <= n - 2; i++)
                {
                    dataOut[i] = (1 * dataIn[i - 1] + 1 * dataIn[i] + 1 * dataIn[i + 1]) / 3;
                }
                dataOut[n - 1] =(5 * dataIn[n - 1] + 2 * dataIn[n - 2] - 1 * dataIn[n - 3]) / 6;
            }

            return dataOut;
        }



        /// <summary>
        /// 五点滤波
        /// </summary>
        /// <param name="dataIn">滤波前的数据数组</param>
        /// <returns>滤波后的最后一个点</returns>
        /// <remarks>
        /// 平滑公式。兼顾除自身以外剩余四点进行平均运算，
        /// 在三角分窗函数的基础上增加了左右点个数一样的设置，
        /// 采用y（i）=（x（i - 2）+ x（i - 1）+ x（i）+ x（i + 1）+ x（i + 2））/ 5
        /// 分别可表示成y（i）=（3x（i）+ 2x（i + 1）+ 1x（i + 2）- 1x（i + 4））/ 5
        /// y（i）=（4x（i）+ 3x（i + 1）+ 2x（i + 2）+ 1x（i + 3））/ 10
        /// 中间部位为y（i）=（x（i - 2）+ x（i - 1）+ x（i）+ x（i + 1）+ x（i + 2））/ 5
        /// y（i）=（4x（i）+ 3x（i - 1）+ 2x（i - 2）+ 1x（i - 3））/ 10
        /// y（i）=（3x（i）+ 2x（i - 1）+ 1x（i - 2）- 1x（i - 4））/ 5
        /// dataIn为滤波前数据数组
        /// </remarks>


        //我们这是取第n个骨骼点的数据，该算法将对该骨骼点数据进行平滑，遍历该骨骼点向量数组，根据算法进行平滑处理
        //该函数就是对该骨骼点向量数组参数进行平滑处理.
        private static Vector3 LinearSmooth5(Vector3[] dataIn)
        {
            //深拷贝
            Vector3[] dataOut = new Vector3[dataIn.Length];
            //存储需要传进来的datain数组里面的长度，我们传进来的是向量数组
            int n = dataIn.Length;
            //如果传进来的数组长度<5,只进行拷贝，对末尾的数据不进行处理，因为该算法全部都是根据上下两点进行的处理计算
            if (n < 5)
            {
                for (int i = 0; i <= n - 1; i++)
                {
                    dataOut[i] = dataIn[i];
                }
            }
            else
            {
                //点运算，得到dataIn[0]这个点的计算结果，数值是根据它的下方点，f(i+1)、f(i+2)和f(i+4)计算得到的
                dataOut[0] = (3 * dataIn[0] + 2.0f * dataIn[1] + dataIn[2] - dataIn[4]) / 5;
                dataOut[1] = (4 * dataIn[0] + 3 * dataIn[1] + 2 * dataIn[2] + dataIn[3]) / 10;
                //遍历中间向量，通过f[i-2],f[i-1],f[i],f[i+1],f[i+2]进行计算.
                for (int i = 2; i <= n - 3; i++)
                {
                    dataOut[i] = (dataIn[i - 2] + dataIn[i - 1] + dataIn[i] + dataIn[i + 1] + dataIn[i + 2]) / 5;
                }
               
                dataOut[n - 2] = (4 * dataIn[n - 1] + 3 * dataIn[n - 2] + 2 * dataIn[n - 3] + dataIn[n - 4]) / 10;
                dataOut[n - 1] = (3 * dataIn[n - 1] + 2 * dataIn[n - 2] + dataIn[n - 3] - dataIn[n - 5]) / 5;
            }

            return dataOut[n - 1];
        }





        /// <summary>
        /// 七点滤波
        /// </summary>
        /// <param name="dataIn">滤波前的数据数组</param>
        /// <returns>滤波后的数据数组</returns>
        /// <remarks>
        /// 平滑公式。兼顾除自身以外剩余六点进行平均运算，
        /// 在三角分窗函数的基础上增加了左右点个数一样的设置，
        /// 采用y（i）=（x（i - 3）+ x（i - 2）+ x（i - 1）+
        /// x（i）+ x（i + 1）+ x（i + 2）+ x（i + 3））/ 7
        /// 分别可表示成y（i）=（13x（i）+ 10x（i + 1）+ 7x（i + 2）
        /// + 4x（i + 3）+ 1x（i + 4）- 2x（i + 5）
        /// - 5x（i + 6））/ 28
        /// y（i）=（5x（i）+ 4x（i + 1）+ 3x（i + 2）
        /// + 2x（i + 3）+ 1x（i + 4）- 1x（i + 6））/ 14
        /// y（i）=（7x（i）+ 6x（i + 1）+ 5x（i + 2）
        /// + 4x（i + 3）+ 3x(i+4) + 2x（i + 5）+ 1x（i + 6））/ 28
        /// 中间部位为 y（i）=（x（i - 3）+ x（i - 2）+ x（i - 1）
        /// + x（i）+ x（i + 1）+ x（i + 2）+ x（i + 3））/ 7
        /// y（i）=（7x（i）+ 6x（i - 1）+ 5x（i - 2）
        /// + 4x（i - 3）+ 3x（i - 4）+ 2x（i - 5）+ 1x（i - 6））/ 28
        /// y（i）=（5x（i）+ 4x（i - 1）+ 3x（i - 2）+ 2x（i - 3）
        /// + 1x（i - 4）- 1x（i - 6））/ 14
        /// y（i）=（13x（i）+ 10x（i - 1）+ 7x（i - 2）
        /// + 4x（i - 3）+ 1x（i - 4）- 2x（i - 5）
        /// - 5x（i - 6））/ 28
        /// dataIn为滤波前数据数组
        /// </remarks>
        private Vector3[] LinearSmooth7(Vector3[] dataIn)
        {
             Vector3[] dataOut = new Vector3[dataIn.Length];
            int n = dataIn.Length;
            int i;
            if (n < 7)
            {
                for (i = 0; i <= n - 1; i++)
                {
                    dataOut[i] = dataIn[i];
                }
            }
            else
            {
                dataOut[0] = (13 * dataIn[0] + 10 * dataIn[1] + 7 * dataIn[2] + 4 * dataIn[3] + 1 * dataIn[4] - 2 * dataIn[5] - 5 * dataIn[6]) / 28;
                dataOut[1] = (5 * dataIn[0] + 4 * dataIn[1] + 3 * dataIn[2] + 2 * dataIn[3] + 1 * dataIn[4] - 1 * dataIn[6]) / 14;
                dataOut[2] = (7 * dataIn[0] + 6 * dataIn[1] + 5 * dataIn[2] + 4 * dataIn[3] + 3 * dataIn[4] + 2 * dataIn[5] + 1 * dataIn[6]) / 28;
                for (i = 3; i <= n - 4; i++)
                {
                    dataOut[i] = (1 * dataIn[i - 3] + 1 * dataIn[i - 2] + 1 * dataIn[i - 1]
                       + 1 * dataIn[i] + 1 * dataIn[i + 1] + 1 * dataIn[i + 2] + 1 * dataIn[i + 3]) / 7;
                }
                dataOut[n - 3] = (7 * dataIn[n - 1] + 6 * dataIn[n - 2] + 5 * dataIn[n - 3]
                    + 4 * dataIn[n - 4] + 3 * dataIn[n - 5] + 2 * dataIn[n - 6] + 1 * dataIn[n - 7]) / 28;
                dataOut[n - 2] = (5 * dataIn[n - 1] + 4 * dataIn[n - 2] + 3 * dataIn[n - 3]
                    + 2 * dataIn[n - 4] + 1 * dataIn[n - 5] - 1 * dataIn[n - 7]) / 14;
                dataOut[n - 1] = (13 * dataIn[n - 1] + 10 * dataIn[n - 2] + 7 * dataIn[n - 3] + 4 * dataIn[n - 4]
                           + 1 * dataIn[n - 5] - 2 * dataIn[n - 6] - 5 * dataIn[n - 7]) / 28;
            }

            return dataOut;
        }

        /// <summary>
        /// 二次平滑五点滤波
        /// </summary>
        /// <param name="dataIn">滤波前的数据数组</param>
        /// <returns>滤波后的数据数组</returns>
        /// <remarks>
        /// 平滑公式。兼顾除自身以外剩余四点进行平均运算，
        /// 采用y（i）=（x（i - 2）+ x（i - 1）+ x（i）
        /// + x（i + 1）+ x（i + 2））/ 5
        /// 分别可表示成y（i）=（31x（i）+ 9x（i + 1）- 3x（i + 2）
        /// - 5x（i + 3）+ 3x（i + 4））/ 35
        /// y（i）=（9x（i）+ 13x（i + 1）+ 12x（i + 2）
        /// + 6x（i + 3）- 5x（i + 4））/ 35y（i）=（-3（x（i）
        /// + x（i + 4））+ 12（x（i + 1）+ x（i + 3）
        /// + 17x（i + 2））/ 35
        /// 中间部位为y（i）=（x（i - 2）+ x（i - 1）+ x（i）
        /// + x（i + 1）+ x（i + 2））/ 5
        /// y（i）=（-3（x（i）+ x（i - 4））+ 12（x（i - 1）
        /// + x（i - 3））+ 17x（i - 2））/ 35
        /// y（i）=（9x（i）+ 13x（i - 1）+ 12x（i - 2）
        /// + 6x（i - 3）- 5x（i - 4））/ 35
        /// y（i）=（31x（i）+ 9x（i - 1）- 3x（i - 2）
        /// - 5x（i - 3）+ 3x（i - 4））/ 35
        /// dataIn为滤波前数据数组
        /// </remarks>
        private Vector3[] QuadraticSmooth5(Vector3[] dataIn)
        {
             Vector3[] dataOut = new Vector3[dataIn.Length];
            int n = dataIn.Length;
            if (n < 5)
            {
                for (int i = 0; i <= n - 1; i++)
                {
                    dataOut[i] = dataIn[i];
                }
            }
            else
            {
                dataOut[0] = (31 * dataIn[0] + 9 * dataIn[1] - 3 * dataIn[2]
                    - 5 * dataIn[3] + 3 * dataIn[4]) / 35;
                dataOut[1] = (9 * dataIn[0] + 13 * dataIn[1] + 12 * dataIn[2]
                    + 6 * dataIn[3] - 5 * dataIn[4]) / 35;
                for (int i = 2; i <= n - 3; i++)
                {
                    dataOut[i] = (-3 * (dataIn[i - 2] + dataIn[i + 2]) + 12 * (dataIn[i - 1] + dataIn[i + 1])
                        + 17 * dataIn[i]) / 35;
                }
                dataOut[n - 2] = (9 * dataIn[n - 1] + 13 * dataIn[n - 2] + 12 * dataIn[n - 3]
                    + 6 * dataIn[n - 4] - 5 * dataIn[n - 5]) / 35;
                dataOut[n - 1] = (31 * dataIn[n - 1] + 9 * dataIn[n - 2] - 3 * dataIn[n - 3]
                    - 5 * dataIn[n - 4] + 3 * dataIn[n - 5]) / 35;
                Debug.Log(dataOut[0] + "   " + dataOut[1] + "   " + dataOut[2] + "   " + dataOut[3] + "    " + dataOut[4]);
            }

            return dataOut;
        }

    }
}

/*
 * Saves the detail lines of an order bill by calling the Gp_UpdateOrderBill stored procedure once
 * per line over one connection and transaction. UpdateOrderBill first prepares a command with
 * sixteen parameters for every line. It then runs the commands in array order. It commits after
 * the last one, or rolls back and rethrows on the first failure, so the lines are stored all
 * together or not at all.
 */
using System;
using System.Web;
using Model;
using System.Data.SqlClient;
using MobileClassLibrary;

public class Gp_UpdateOrderBill
{
    const string produceName = "Gp_UpdateOrderBill";
	public Gp_UpdateOrderBill()
	{
	}

    public void UpdateOrderBill(BillBody[] body,int billNumberID)
    {
        string conStr=DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
        using (SqlConnection conn = new SqlConnection(conStr))
        {
            if(conn.State== System.Data.ConnectionState.Closed)
            {
                conn.Open();
            }

            SqlTransaction trans=conn.BeginTransaction();
            // All commands are built before any of them runs, one per element of body and in the
            // same order.
            SqlCommand[] cmm = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                cmm[i]=conn.CreateCommand();
                cmm[i].CommandText=produceName;
                cmm[i].CommandType=System.Data.CommandType.StoredProcedure;
                cmm[i].Transaction = trans;
                SqlParameter[] parameters = new SqlParameter[16];
                parameters[0]=new SqlParameter("@numTax",System.Data.SqlDbType.BigInt);
                parameters[1]=new SqlParameter("@intBillNumberID",System.Data.SqlDbType.Decimal);
                parameters[1].Value = body[i].BillNumberID;
                parameters[2]=new SqlParameter("@chvPTypeID",System.Data.SqlDbType.VarChar,50);
                parameters[2].Value=body[i].ChvPTypeID;
                parameters[3]=new SqlParameter("@numQty",System.Data.SqlDbType.Decimal);

                //用辅助数量录入的时候销售数量改变( 单价和金额都没有变) 是要保存成和辅助数量 同样转换为基本单位的数量
                if (1 == body[i].IsUnitTow) //表示是用辅助数量录入的
                {
                    // This changes the caller's array. With IsUnitTow 1, Qty 2 and UnitRate1 12,
                    // Qty becomes 24, and 24 feeds every later quantity and total on the line.
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }

                parameters[3].Value = DataFormat.V3Qty(body[i].Qty);
                parameters[4]=new SqlParameter("@numPrice",System.Data.SqlDbType.Decimal);
                parameters[4].Value = DataFormat.V3Price(body[i].Price);
                // The total uses the rounded discounted price. With Discount 0.9, Price 10 and Qty
                // 3, the price becomes 9 and @numTotal is formatted from 27. @numTaxTotal below
                // multiplies the unrounded product instead.
                decimal priceAfterDis = DataFormat.V3Price(body[i].Discount * body[i].Price);
                parameters[5]=new SqlParameter("@numTotal",System.Data.SqlDbType.Decimal);//销售金额取值处理(商品折扣价和商品数量的乘积)
                parameters[5].Value = DataFormat.V3Total(body[i].Qty * priceAfterDis);

                parameters[7]=new SqlParameter("@numDiscount", System.Data.SqlDbType.Decimal); //客户折扣
                parameters[7].Value = DataFormat.V3Discount(body[i].Discount);

                parameters[6]=new SqlParameter("@numDiscountPrice",System.Data.SqlDbType.Decimal);//折扣价（商品折扣价）
                parameters[6].Value = DataFormat.V3Price(body[i].Discount * body[i].Price);

                parameters[8]=new SqlParameter("@numTaxTotal",System.Data.SqlDbType.Decimal);
                parameters[8].Value = DataFormat.V3Total(body[i].Discount * body[i].Price * body[i].Qty);

                parameters[9]=new SqlParameter("@chvComment",null);
                parameters[9].Value="";
                parameters[10]=new SqlParameter("@intFlag",System.Data.SqlDbType.BigInt);
                parameters[11]=new SqlParameter("@intOrderID",System.Data.SqlDbType.Decimal);
                parameters[11].Value=-1;
                parameters[12]=new SqlParameter("@intIsUnitTow",System.Data.SqlDbType.Decimal);
                parameters[12].Value=body[i].IsUnitTow;
                parameters[13]=new SqlParameter("@numReachQty",System.Data.SqlDbType.Decimal);
                parameters[13].Value=0;
                parameters[14]=new SqlParameter("@numTaxPrice",System.Data.SqlDbType.Decimal);
                parameters[14].Value = DataFormat.V3Price(body[i].Discount * body[i].Price);
                parameters[15]=new SqlParameter("@numSaleTotal",System.Data.SqlDbType.Decimal);
                // @numSaleTotal ignores the discount, so the same example gives 3 × 10 = 30.
                parameters[15].Value = DataFormat.V3Total(body[i].Qty*body[i].Price);
                foreach(SqlParameter para in parameters)
                {
                    cmm[i].Parameters.Add(para);
                }

            }

            try
            {
                foreach (SqlCommand comm in cmm)
                {

                    // Index 1 is @intBillNumberID, so the method argument replaces each line's own
                    // BillNumberID set earlier, and all lines go under billNumberID.
                    comm.Parameters[1].Value = billNumberID;
                    comm.ExecuteNonQuery();

                }
                trans.Commit();
            }
            catch {
                // Rolling back undoes the lines already executed in this call, and the bare throw
                // passes the original exception on to the caller.
                trans.Rollback();
                throw;
            }

        }
    }
}

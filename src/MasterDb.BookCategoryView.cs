/*
 * Wraps the book category and category view stored procedures. Each public method turns its
 * arguments into SqlParameters, hands them to Helper with a procedure name, and returns what
 * Helper returns. BookCategoryViewClass works on the views of a category, and the outer
 * BookCategoryClass methods work on the categories of a book. Each pair of select or delete
 * methods reaches one procedure and differs only in the id parameter it sends. Failures come back
 * as a Helper error DataSet or error string instead of an exception, and while
 * LogClass.ServerLogRequired is on each call writes start, exception and end entries under a
 * dotted class name.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Utilities;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
	public partial class MasterDb
	{
		public partial class BookClass
		{
			public partial class BookCategoryClass
			{
				/// <summary>
				/// Extends BookClass's log name with .BookCategoryClass; the view class below
				/// extends this name once more, so its entries read BookClass's name, then
				/// .BookCategoryClass.BookCategoryViewClass.
				/// </summary>
				private static string ClassName = BookClass.ClassName + ".BookCategoryClass";
				public class BookCategoryViewClass
				{
					private static string ClassName = BookCategoryClass.ClassName + ".BookCategoryViewClass";

					public BookCategoryViewClass()	{}

					public DataSet SelectAll(int CategoryId)
					{
						// Assigned before the logging check so start is definitely assigned for
						// the catch and finally blocks even when logging is off. With logging on
						// it is replaced by the value WriteMethodStart returns, and that value is
						// what the exception and end entries receive.
						DateTime start = DateTime.Now;
						const string MethodName = "SelectAll";
						if (LogClass.ServerLogRequired)
						{
							start = LogClass.WriteMethodStart(ClassName, MethodName, CategoryId);
						}
						try
						{
							SqlParameter[] SqlParams = new SqlParameter[1];
							SqlParams[0] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
							
							return Helper.CallFillDataSet("sysaf_BookCategoryView_Select", "BookCategoryViewDetails", SqlParams);
						}
						catch (Exception ex)
						{
							// Nothing is rethrown: the message and stack trace reach the caller
							// inside the DataSet that Helper.ErrorDataSet builds, so callers must
							// inspect the result rather than catch.
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
							}
							return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
						}
						finally
						{
							// Runs after both the normal and the error return, so each logged call
							// ends with an end entry, after its exception entry when one was
							// written.
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodEnd(ClassName, MethodName, start);
							}
						}
					}

					public DataSet Select(int ViewId)
					{
						DateTime start = DateTime.Now;
						const string MethodName = "Select";
						if (LogClass.ServerLogRequired)
						{
							start = LogClass.WriteMethodStart(ClassName, MethodName, ViewId);
						}
						try
						{
							SqlParameter[] SqlParams = new SqlParameter[1];
							SqlParams[0] = Helper.NewParameter("@View_Id", SqlDbType.BigInt, ViewId);
							
							return Helper.CallFillDataSet("sysaf_BookCategoryView_Select", "BookCategoryViewDetails", SqlParams);
						}
						catch (Exception ex)
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
							}
							return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
						}
						finally
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodEnd(ClassName, MethodName, start);
							}
						}
					}

					/// <summary>
					/// Sends all four values to sysaf_BookCategoryView_Update and returns the rows
					/// it selects as BookCategoryViewDetails. The start entry logs ViewId,
					/// CategoryId and ViewDescription but leaves ViewContent out.
					/// </summary>
					public DataSet Update(int ViewId, int CategoryId, string ViewDescription, string ViewContent)
					{
						DateTime start = DateTime.Now;
						const string MethodName = "Update";
						if (LogClass.ServerLogRequired)
						{
							start = LogClass.WriteMethodStart(ClassName, MethodName, ViewId, CategoryId, ViewDescription);
						}
						try
						{
							// Four slots, one per parameter filled below; adding a parameter needs
							// both a larger array and a new index.
							SqlParameter[] SqlParams = new SqlParameter[4];
							SqlParams[0] = Helper.NewParameter("@View_Id", SqlDbType.BigInt, ViewId);
							SqlParams[1] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
							// Declared VarChar with size 250, while ViewContent below goes as Text
							// with no size given.
							SqlParams[2] = Helper.NewParameter("@View_Description", SqlDbType.VarChar, 250, ViewDescription);
							SqlParams[3] = Helper.NewParameter("@View_Source", SqlDbType.Text, ViewContent);
							
							return Helper.CallFillDataSet("sysaf_BookCategoryView_Update", "BookCategoryViewDetails", SqlParams);
						}
						catch (Exception ex)
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
							}
							return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
						}
						finally
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodEnd(ClassName, MethodName, start);
							}
						}
					}
					
					public string DeleteAll(int CategoryId)
					{
						DateTime start = DateTime.Now;
						const string MethodName = "DeleteAll";
						if (LogClass.ServerLogRequired)
						{
							start = LogClass.WriteMethodStart(ClassName, MethodName, CategoryId);
						}
						try
						{
							SqlParameter[] SqlParams = new SqlParameter[1];
							SqlParams[0] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
							Helper.CallExecuteNonQuery("sysaf_BookCategoryView_Delete", SqlParams);

							// An empty string is the success signal; on failure the caller gets
							// Helper.ErrorString's text instead, so callers test the string rather
							// than catch.
							return string.Empty;
						}
						catch (Exception ex)
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
							}
							return Helper.ErrorString(ex.Message, ex.StackTrace);
						}
						finally
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodEnd(ClassName, MethodName, start);
							}
						}
					}

					public string Delete(int ViewId)
					{
						DateTime start = DateTime.Now;
						const string MethodName = "Delete";
						if (LogClass.ServerLogRequired)
						{
							start = LogClass.WriteMethodStart(ClassName, MethodName, ViewId);
						}
						try
						{
							SqlParameter[] SqlParams = new SqlParameter[1];
							SqlParams[0] = Helper.NewParameter("@View_Id", SqlDbType.BigInt, ViewId);
							Helper.CallExecuteNonQuery("sysaf_BookCategoryView_Delete", SqlParams);
							
							return string.Empty;
						}
						catch (Exception ex)
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
							}
							return Helper.ErrorString(ex.Message, ex.StackTrace);
						}
						finally
						{
							if (LogClass.ServerLogRequired)
							{
								LogClass.WriteMethodEnd(ClassName, MethodName, start);
							}
						}
					}
				}

				public DataSet Select(int CategoryId)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "Select";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, CategoryId);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[1];
						SqlParams[0] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
						
						return Helper.CallFillDataSet("sysaf_BookCategory_Select", "BookCategoryDetails", SqlParams);
					}
					catch (Exception ex)
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
						}
						return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
					finally
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodEnd(ClassName, MethodName, start);
						}
					}
				}
				
				/// <summary>
				/// Sends the category id, the book id and a description declared VarChar 250 to
				/// sysaf_BookCategory_Update, and returns its rows as BookCategoryDetails.
				/// </summary>
				public DataSet Update(int CategoryId, int BookId, string CategoryDescription)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "Update";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, CategoryId, BookId, CategoryDescription);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[3];
						SqlParams[0] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
						SqlParams[1] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);
						SqlParams[2] = Helper.NewParameter("@Category_Description", SqlDbType.VarChar, 250, CategoryDescription);
						
						return Helper.CallFillDataSet("sysaf_BookCategory_Update", "BookCategoryDetails", SqlParams);
					}
					catch (Exception ex)
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
						}
						return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
					finally
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodEnd(ClassName, MethodName, start);
						}
					}
				}

				public string DeleteAll(int BookId)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "DeleteAll";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, BookId);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[1];
						SqlParams[0] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);
						Helper.CallExecuteNonQuery("sysaf_BookCategory_Delete", SqlParams);

						return string.Empty;
					}
					catch (Exception ex)
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
						}
						return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
					finally
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodEnd(ClassName, MethodName, start);
						}
					}
				}

				public string Delete(int CategoryId)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "Delete";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, CategoryId);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[1];
						SqlParams[0] = Helper.NewParameter("@Category_Id", SqlDbType.BigInt, CategoryId);
						Helper.CallExecuteNonQuery("sysaf_BookCategory_Delete", SqlParams);
						
						return string.Empty;
					}
					catch (Exception ex)
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
						}
						return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
					finally
					{
						if (LogClass.ServerLogRequired)
						{
							LogClass.WriteMethodEnd(ClassName, MethodName, start);
						}
					}
				} 				
			}
		}
	}
}

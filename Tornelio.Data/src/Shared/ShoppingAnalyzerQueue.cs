using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Tornelio.Data;

namespace Tornelio.Shared
{
	/// <summary>
	/// Background queue of ingredients or shopping list items to analyze
	/// </summary>
	public static class ShoppingAnalyzerQueue
	{
		#region Private members
		private static object _InitializedLock = new object();
		private static bool _Initialized = false;
		private static object _ShoppingAnalyzingLock = new object();
		private static Queue<ShoppingListItem> _ShoppingAnalyzingQueue = new Queue<ShoppingListItem>();
		private static object _IngredientAnalyzingLock = new object();
		private static Queue<Ingredient> _IngredientAnalyzingQueue = new Queue<Ingredient>();
		private static BackgroundWorker _AnalyzingWorker;
		#endregion

		#region Public properties
		/// <summary>
		/// Whether we're initialized yet (i.e. did someone add anything to the queue)
		/// </summary>
		private static bool Initialized
		{
			get { lock (_InitializedLock) { return _Initialized; } }
			set { lock (_InitializedLock) { _Initialized = value; } }
		}

		/// <summary>
		/// Call to initialize the worker thread
		/// </summary>
		private static void InitWorker()
		{
			lock (_InitializedLock)
			{
				if (!Initialized)
				{
					Initialized = true;
					_AnalyzingWorker = new BackgroundWorker();
					_AnalyzingWorker.WorkerSupportsCancellation = true;
					_AnalyzingWorker.DoWork += Handle_AnalyzingWorkerDoWork;
					_AnalyzingWorker.RunWorkerAsync();
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// An item has been completely analyzed...
		/// </summary>
		public static event ShoppingItemAnalyzed ShoppingItemComplete;

		/// <summary>
		/// An item has been completely analyzed...
		/// </summary>
		public static event IngredientAnalyzed IngredientComplete;
		#endregion

		#region Public Methods

		/// <summary>
		/// Stop the background thread from analyzing stuff
		/// </summary>
		public static void Stop()
		{
			try
			{
				// If worker doesn't exist Initialized shouldn't be true
				if (Initialized && _AnalyzingWorker != null)
				{
					_AnalyzingWorker.CancelAsync();
					// NOTE: this may mean one ingredient statys uninitialized... OK
					Initialized = false;
				}
			}
			catch { }
		}

		/// <summary>
		/// Add a single item to the queue for analyzing
		/// </summary>
		/// <param name="item">Shopping item to analyze</param>
		public static void AnalyzeItem(ShoppingListItem item)
		{
			lock (_ShoppingAnalyzingLock)
				_ShoppingAnalyzingQueue.Enqueue(item);
			// setup background threading again if needed
			InitWorker();
		}
		/// <summary>
		/// Whether a given shopping list item is still in the queue
		/// </summary>
		/// <param name="item">Item to check for</param>
		/// <returns>Whether the item is in the queue</returns>
		public static bool ContainsItem(ShoppingListItem item)
		{
			bool result = false;
			lock (_ShoppingAnalyzingLock)
				result = _ShoppingAnalyzingQueue.Contains(item);
			if (result)
				return result;
			if (item.IngredientClientId > 0)
			{
				lock (_IngredientAnalyzingLock)
					result = _IngredientAnalyzingQueue.Count(i => i.Id == item.IngredientClientId) > 0;
			}
			return result;
		}

		/// <summary>
		/// Add a single item to the queue for analyzing
		/// </summary>
		/// <param name="ing">Ingredient to analyze</param>
		public static void AnalyzeIngredient(Ingredient ing)
		{
			lock (_IngredientAnalyzingLock)
				_IngredientAnalyzingQueue.Enqueue(ing);
			// setup background threading again if needed
			InitWorker();
		}

		/// <summary>
		/// Whether a given ingredient is still queued for analyzing
		/// </summary>
		/// <param name="ing">Item to check for</param>
		/// <returns>Whether the item is in the queue</returns>
		public static bool ContainsIngredient(Ingredient ing)
		{
			lock (_IngredientAnalyzingLock)
				return _IngredientAnalyzingQueue.Contains(ing);
		}

		#endregion

		#region Background thread implementation
		private static void Handle_AnalyzingWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// this loop's own worker: after a Stop, a new item starts a new one in _AnalyzingWorker
			var worker = (BackgroundWorker)sender;
			while (!worker.CancellationPending)
			{
				try
				{
					// pull from the TOP of the queue, analyze it, then move on
					while (!worker.CancellationPending)
					{
						// get next item
						ShoppingListItem item = null;
						lock (_ShoppingAnalyzingLock)
						{
							if (_ShoppingAnalyzingQueue.Count == 0)
								break;
							item = _ShoppingAnalyzingQueue.Peek();
						}
						if (item != null)
						{
							// analyze item
							var analyzed = IngredientAnalyzer.ParseShoppingItem(item);
							lock (RecipeDataContext.Instance)
							{
								// update in database
								var dbItem = RecipeDataContext.Instance.Table<ShoppingListItem>().SingleOrDefault(i => i.Id == item.Id);
								if (dbItem != null)
								{
									if (item.ManualParserIngredientVariationId > 0)
										dbItem.ManualParserIngredientVariationId = item.ManualParserIngredientVariationId;
									if (item.ManualParserMeasurementId > 0)
										dbItem.ManualParserMeasurementId = item.ManualParserMeasurementId;
									RecipeDataContext.Instance.FillParserValues(dbItem);
									RecipeDataContext.Instance.Update(dbItem);
								}
							}
							lock (_ShoppingAnalyzingLock)
								_ShoppingAnalyzingQueue.Dequeue();
							// call callback saying we've done it
							if (ShoppingItemComplete != null)
								ShoppingItemComplete(item, analyzed);
						}
					}
					// read for all shopping items... do ingredients
					while (!worker.CancellationPending)
					{
						// get next item
						Ingredient item = null;
						lock (_IngredientAnalyzingLock)
						{
							if (_IngredientAnalyzingQueue.Count == 0)
								break;
							item = _IngredientAnalyzingQueue.Peek();
						}
						if (item != null)
						{
							// analyze item
							var analyzed = IngredientAnalyzer.ParseIngredientAndUpdate(item);
							lock (RecipeDataContext.Instance)
							{
								// update in database
								RecipeDataContext.Instance.Update(item);
							}
							lock (_IngredientAnalyzingLock)
								_IngredientAnalyzingQueue.Dequeue();
							// call callback saying we've done it
							if (IngredientComplete != null)
								IngredientComplete(item, analyzed);
						}
					}
				}
				catch { }
				Thread.Sleep(1000);
			}
		}
		#endregion
	}
}

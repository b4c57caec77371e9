// Stand-in for Xamarin.Forms' Android platform (its MonoAndroid build can't load here): Forms.Init, the
// activity that loads the app, and the renderer base that the app's renderer derives from.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}

	public static class Forms
	{
		public static void Init(Context activity, Bundle bundle)
		{
			Device.PlatformServices = new PlatformServices();
			DependencyService.Register<SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		/// <summary>Android's answers that Forms asks for; what the app never asks is not supported.</summary>
		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => false;
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// Runs the action inline, where Forms on Android posts it to the UI thread.
			/// </summary>
			public void BeginInvokeOnMainThread(Action action) => action();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			/// <summary>
			/// Timers, hashes, named sizes, streams and storage throw here, where Forms' Android
			/// services supply them.
			/// </summary>
			public Ticker CreateTicker() => throw new NotSupportedException();
			public string GetHash(string input) => throw new NotSupportedException();
			public string GetMD5Hash(string input) => throw new NotSupportedException();
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
			public Color GetNamedColor(string name) => throw new NotSupportedException();
			public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => throw new NotSupportedException();
			public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
			public void QuitApplication() => throw new NotSupportedException();
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public static class Platform
	{
		static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Platform), null);

		public static object GetRenderer(VisualElement element) => element.GetValue(RendererProperty);

		internal static void SetRenderer(VisualElement element, object renderer) => element.SetValue(RendererProperty, renderer);
	}

	public class FormsAppCompatActivity : Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		/// <summary>
		/// Makes the app current, gives each element of its main page that has an exported renderer that
		/// renderer, then starts the app and makes the page appear.
		/// </summary>
		protected void LoadApplication(Application application)
		{
			Application.Current = application;
			// Only the elements in the main page at this point get a renderer; Forms also renders
			// elements added later and those on other pages.
			foreach (var element in application.MainPage.Descendants().OfType<VisualElement>())
			{
				var rendererType = Registrar.Registered.GetHandlerType(element.GetType());
				if (rendererType == null || !rendererType.IsSubclassOf(typeof(ViewRenderer)))
					continue;
				var renderer = (ViewRenderer)Activator.CreateInstance(rendererType, this);
				Platform.SetRenderer(element, renderer);
				renderer.SetElement(element);
			}
			application.SendStart();
			application.MainPage.SendAppearing();
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public abstract class ViewRenderer : global::Android.Views.View
	{
		protected ViewRenderer(Context context) : base(context) { }

		public abstract void SetElement(VisualElement element);
	}

	public abstract class ViewRenderer<TView, TNativeView> : ViewRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer(Context context) : base(context) { }

		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		public override void SetElement(VisualElement element)
		{
			var oldElement = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
		}

		protected void SetNativeControl(TNativeView control) => Control = control;

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
	}
}

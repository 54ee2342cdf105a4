namespace AppKit { public class NSObject {} }

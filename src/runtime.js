// The runtime of cs2js: what the converted code calls and the converter does not write. Program
// writes it into every output, after the class code and before the call of Main.
var System = System || {};
/**
 * An array of one or more dimensions: the overload id (ignored), the length of each dimension,
 * then, optionally, the elements in order. Several dimensions are laid out row by row.
 */
System.Array = function(overload, lengths, elements) {
	var values = elements || [];
	function index(indexes, from) {
		var position = 0;
		for(var d = 0; d < lengths.length; d++) {
			position = position * lengths[d] + indexes[from + d];
		}
		return position;
	}
	this.__array_get = function() {
		var value = values[index(arguments, 0)];
		return value === undefined ? null : value;
	};
	this.__array_set = function(value) {
		values[index(arguments, 1)] = value;
	};
};
/**
 * An instance method as a value: the method of the target, bound to it. Each object has method
 * functions of its own, so the bound function is kept on the method, and the same method of the
 * same object is always the same function (an event handler is removed as it was added).
 */
System.__bind = function(target, name) {
	var method = target[name];
	return method.__bound || (method.__bound = method.bind(target));
};
